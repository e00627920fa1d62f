/*
 * Runs one Python script file with IronPython, exposing the application remote control as the
 * global "tv4" and the database as "db". Each call builds a fresh engine and scope, so no globals
 * carry over between runs. Compile and runtime errors are caught and shown in a dialog.
 */
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System;

namespace IXRIRIO.ScriptingAddOn
{
    class CPythonScriptExecuter
    {
        public static void doWork(IBaseDatabase a_db, IApplicationRemoteControl a_applicationRemoteControl, string a_strFilename)
        {
            try
            {
            ScriptEngine engine = IronPython.Hosting.Python.CreateEngine();
            ScriptScope scope = engine.CreateScope();

            scope.SetVariable("tv4", a_applicationRemoteControl);
            scope.SetVariable("db", a_db);

            ScriptSource source = engine.CreateScriptSourceFromFile(a_strFilename);

            var code = source.Compile();
            code.Execute(scope);
            }
            catch (Exception ex)
            {
                CHandledExceptionDlg.show(ex);
            }
        }
    }
}
