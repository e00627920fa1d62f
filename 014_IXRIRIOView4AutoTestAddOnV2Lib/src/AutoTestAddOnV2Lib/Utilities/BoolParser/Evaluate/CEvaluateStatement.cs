/*
 * Turns a statement expression into compiled C#. At construction it writes an Execute method that
 * declares one local per variable, typed from that variable's current value and assigned from the
 * argument array, and returns the statement as its expression. CDynamicallyCompiledFunction
 * compiles that method once. Evaluate then supplies the arguments: slot 0 holds a
 * reference-resolving delegate, and the remaining slots hold the variable values, which must match
 * the order and count used when the code was generated.
 */
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Context;
using IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Types;

using System;
using System.Linq;
using System.Text;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Evaluate
{
    using static CBoolTokenizer;

    public class CEvaluateStatement
    {
        /// <summary>
        /// Generated code reaches this type through the using static directive that the compiler
        /// prefix adds, and stores argument 0 in a local of this type named resolve.
        /// </summary>
        public delegate object EvaluateDelegate(string name, params object[] args);

        readonly string m_Statement;
        string m_FunctionCode;
        /// <summary>
        /// Binds to Func&lt;object[], object&gt; because dynamic[] and dynamic are object[] and
        /// object at runtime.
        /// </summary>
        Func<object[], object> m_CompiledFunction;
        readonly CVariableDict<object> m_Variables;

        public CEvaluateStatement(string statement, CVariableDict<object> variables)
        {
            m_Statement = statement;
            m_Variables = variables;
            m_FunctionCode = "";
            m_FunctionCode = generateFunctionCode();
            // Console's assembly is passed as an extra reference for the compiled code.
            m_CompiledFunction = CDynamicallyCompiledFunction.CompileFunction<object[], object>(m_FunctionCode, typeof(System.Console));
        }

        public static string GetCSharpName<T>()
        {
            var typeName = new StringBuilder();
            var type = typeof(T);


            // Example: Dictionary<string,int> gives "Dictionary<String,Int32>" here, and the
            // namespace step turns it into "System.Collections.Generic.Dictionary<String,Int32>";
            // the generic arguments stay unqualified and resolve only through the prefix's using
            // directives.
            typeName.Insert(0, GetCSharpTypeName(type));

            // handle nested types
            while (type.IsNested && type.DeclaringType != null)
            {
                type = type.DeclaringType;
                typeName.Insert(0, GetCSharpTypeName(type) + ".");
            }

            // handle namespace
            if (!String.IsNullOrEmpty(type.Namespace))
                typeName.Insert(0, type.Namespace + ".");

            return typeName.ToString();
        }

        public static string GetCSharpName(Type type)
        {
            var typeName = new StringBuilder();


            typeName.Insert(0, GetCSharpTypeName(type));

            // handle nested types
            while (type.IsNested && type.DeclaringType != null)
            {
                type = type.DeclaringType;
                typeName.Insert(0, GetCSharpTypeName(type) + ".");
            }

            // handle namespace
            if (!String.IsNullOrEmpty(type.Namespace))
                typeName.Insert(0, type.Namespace + ".");

            return typeName.ToString();
        }

        /// <summary>
        /// Returns typename using C#-like syntax: "Nullable`1" becomes "Nullable&lt;T&gt;"
        /// Nested types are not handled, namespaces are not included.
        /// </summary>
        private static string GetCSharpTypeName(Type type)
        {
            // Name carries a backtick and an arity suffix for generics, for example "Nullable`1";
            // the text before the backtick is kept, and each argument is rendered recursively with
            // commas between.
            if (type.IsGenericTypeDefinition || type.IsGenericType)
            {
                var typeName = new StringBuilder();

                // generic type suffix https://msdn.microsoft.com/en-us/library/system.type.name(v=vs.110).aspx
                int backtickIdx = type.Name.IndexOf('`');
                typeName.Append(backtickIdx > 0 ? type.Name.Substring(0, backtickIdx) : type.Name);

                var genericArguments = type.GetGenericArguments();
                if (genericArguments.Length != 0)
                {
                    // add generic arguments
                    typeName.Append('<');
                    for (int i = 0; i < genericArguments.Length; i++)
                    {
                        if (i > 0)
                            typeName.Append(',');
                        typeName.Append(GetCSharpTypeName(genericArguments[i]));
                    }
                    typeName.Append('>');
                }
                return typeName.ToString();
            }

            return type.Name;
        }

        private string generateFunctionCode()
        {
            // Example: statement "x > 3" with x = 5 yields "dynamic Execute(params dynamic[] args)
            // {", "EvaluateDelegate resolve = args[0];", "System.Int32 x = args[1];", "return x >
            // 3; }".
            var script = new StringBuilder("dynamic Execute(params dynamic[] args) {" + Environment.NewLine);


            script.Append("EvaluateDelegate resolve = args[0];" + Environment.NewLine);

            var statement = m_Statement;            
            
            // Starts at 1 because slot 0 holds the resolver delegate.
            int ipos = 1;
            foreach (var dict_item in m_Variables.EnumerateWithParents(-1))
            {
                var key = dict_item.Key;
                // A null value has no runtime type, so its local is declared dynamic; other locals
                // are fixed to the type the value had at construction.
                string? variable = dict_item.Value == null ? null : GetCSharpName(dict_item.Value.GetType());
                variable ??= "dynamic";
                script.Append($"{variable} {key} = args[{ipos++}];" + Environment.NewLine);
            }

            script.Append($"return {statement}; }}");
            return script.ToString();
        }

        public object Evaluate(CVariableDict<object> a_Variables, IRefResolver? a_RefResolver)
        {
            // With no resolver, args[0] is null and resolve in the generated code is null.
            EvaluateDelegate? evalDel = a_RefResolver != null ? new EvaluateDelegate(a_RefResolver.Resolve) : null;
            // Values are passed positionally, so a_Variables must list them in the order that
            // EnumerateWithParents(-1) gave at construction.
            var args = a_Variables.Values.Prepend(evalDel).ToArray();
            return m_CompiledFunction(args);
        }
    }
}
