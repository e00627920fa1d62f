/*
 * Compiles a C# method given as source text into an in-memory assembly and returns it as a typed
 * delegate. The caller's text is prefixed with fixed using directives and wrapped as a public
 * static member of a class in the global namespace. Roslyn compiles that text against the
 * assemblies the caller needs plus a fixed set of framework and library assemblies. If compilation
 * fails, the messages are thrown; otherwise the emitted bytes are loaded and the method named
 * Execute is bound to a Func<TParam, TReturn>.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate
{
    public class CDynamicallyCompiledFunction
    {
        /// <summary>
        /// csCode must be a method declaration without modifiers, named Execute, whose parameter
        /// and return types bind to Func&lt;TParam, TReturn&gt;. Each call compiles and loads a new
        /// assembly, so callers compile once and keep the returned delegate.
        /// </summary>
        public static Func<TParam, TReturn> CompileFunction<TParam, TReturn>(string csCode, params Type[] referencesAssembly)
        {
            // The using static directive gives the generated code CEvaluateStatement's nested
            // members, so generated code can name EvaluateDelegate without qualifying it.
            string finalCSCode = @"using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq.Expressions;
using System.Collections.Generic;

using static IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate.CEvaluateStatement;";

            // The class has no namespace, which is why the lookup by the bare name
            // "CDynamicallyCompiledFunction" after loading finds it.
            finalCSCode += Environment.NewLine + "public class CDynamicallyCompiledFunction { " + Environment.NewLine +
                "public static " + csCode + Environment.NewLine + "}";

            SyntaxTree tree = CSharpSyntaxTree.ParseText(finalCSCode);
            CSharpCompilationOptions compilation_parameters = new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary).WithAllowUnsafe(true).WithOptimizationLevel(OptimizationLevel.Release);

            // This is the runtime's assembly folder, taken from the assembly that holds
            // Enumerable. The trailing separator lets file names such as mscorlib.dll be appended
            // directly; a missing parent throws.
            string AssemblyDir = (Directory.GetParent(typeof(System.Linq.Enumerable).GetTypeInfo().Assembly.Location) ?? throw new Exception()).FullName + Path.DirectorySeparatorChar;
            // The executing assembly is referenced so that the generated code can resolve
            // CEvaluateStatement and its EvaluateDelegate.
            var f = Assembly.GetExecutingAssembly();
            // Reference the assemblies that we're going to use
            List<MetadataReference> references = new List<MetadataReference>
            {
                MetadataReference.CreateFromFile(typeof(TParam).Assembly.Location),
                MetadataReference.CreateFromFile(typeof(TReturn).Assembly.Location),
                MetadataReference.CreateFromFile(Assembly.Load("netstandard").Location),
                MetadataReference.CreateFromFile(AssemblyDir + "mscorlib.dll"),
                MetadataReference.CreateFromFile(AssemblyDir + "System.Runtime.dll"),
                MetadataReference.CreateFromFile(typeof(System.Linq.Expressions.ExpressionType).GetTypeInfo().Assembly.Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("mscorlib")).Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("System.Runtime")).Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("Microsoft.CSharp")).Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("System")).Location),
                MetadataReference.CreateFromFile(typeof(System.Linq.Enumerable).Assembly.Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("System.Collections")).Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("System.Text.RegularExpressions")).Location),
                MetadataReference.CreateFromFile(Assembly.Load(new System.Reflection.AssemblyName("System.Linq")).Location),
                MetadataReference.CreateFromFile(f.Location)
            };

            // Each extra Type adds the assembly that contains it, so callers pass a type and not a
            // path.
            references.AddRange(referencesAssembly.Select(i => MetadataReference.CreateFromFile(i.Assembly.Location)));

            var compilation = CSharpCompilation.Create("DynamicAssembly", new SyntaxTree[] { tree }, references, compilation_parameters);
            using var asm = new MemoryStream();
            // Emits to memory only; no file is written.
            var emitResult = compilation.Emit(asm);

            if (!emitResult.Success)
            {
                // Every diagnostic is joined into one message, one per line, so the exception
                // reports all errors at once.
                string all_error = "";
                foreach (var diagnostic in emitResult.Diagnostics)
                {
                    all_error += diagnostic.GetMessage() + "\n";
                }
                throw new ArgumentException(all_error);
            }

            asm.Seek(0, SeekOrigin.Begin);
            Assembly? asm_ = Assembly.Load(asm.ToArray());
            Type? type = asm_.GetType("CDynamicallyCompiledFunction");
            if(type == null)
                throw new ArgumentException("CDynamicallyCompiledFunction class is not found!");
            // Only public methods are found, which the "public static" prefix ensures.
            MethodInfo? ptrCompiledExecute = type.GetMethod("Execute");
            if (ptrCompiledExecute == null)
                throw new ArgumentException("CDynamicallyCompiledFunction.Execute method is not found!");
            return (Func<TParam, TReturn>)Delegate.CreateDelegate(typeof(Func<TParam, TReturn>), ptrCompiledExecute);
        }
    }
}
