/*
 * Precomputes, from a WCF OperationDescription, the operation name, parameter counts and
 * string.Format templates that ErrorHandlingInvoker uses to log one operation's inputs, outputs
 * and return value.
 */
using System.Linq;
using System.ServiceModel.Description;

namespace BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling
{
    internal class ErrorHandlingOperationInfo
    {
        public string Name { get; private set; }
        public string ContractName { get; private set; }

        public string[] InputParameterNames { get; private set; }
        public int InputParameterCount { get; private set; }
        public string InputParameterFormat { get; private set; }

        public string[] OutputParameterNames { get; private set; }
        public int OutputParameterCount { get; private set; }
        public string OutputParameterFormat { get; private set; }

        public bool HasReturnValue { get; private set; }

        public ErrorHandlingOperationInfo(OperationDescription operationDescription)
        {
            ContractName = operationDescription.DeclaringContract.Name;
            Name = operationDescription.DeclaringContract.Name + "." + operationDescription.Name;
            HasReturnValue = operationDescription.SyncMethod.ReturnType != typeof(void);
            var outputParameters = operationDescription.SyncMethod.GetParameters();
            // Every parameter that is not out counts as an input, including ref parameters, which
            // are also counted as outputs below.
            var inputParameters = outputParameters.Where(x => !x.IsOut).ToArray();
            InputParameterCount = inputParameters.Length;
            InputParameterNames = inputParameters.Select(x => x.Name).ToArray();
            // For example, parameters a and b give "a = {0}, b = {1}", which is then padded to " a
            // = {0}, b = {1} ". With no parameters the template stays empty, so the log reads
            // Name().
            InputParameterFormat = string.Join(", ", inputParameters.Select(
                (x, index) => string.Format("{0} = {{{1}}}", MakeFormatSafe(x.Name), index)).ToArray());
            if (InputParameterCount > 0)
            {
                InputParameterFormat = " " + InputParameterFormat + " ";
            }

            // Out parameters are by-ref types too, so this selects both ref and out parameters.
            var refOutputParameters = outputParameters.Where(x => x.ParameterType.IsByRef).ToArray();
            OutputParameterCount = refOutputParameters.Length;
            OutputParameterNames = refOutputParameters.Select(x => x.Name).ToArray();
            OutputParameterFormat = string.Join(", ", refOutputParameters.Select(
                (x, index) => string.Format("{0} = {{{1}}}", MakeFormatSafe(x.Name), index)).ToArray());
            if (OutputParameterCount > 0)
            {
                OutputParameterFormat = " " + OutputParameterFormat + " ";
            }
        }

        /// <summary>
        /// Doubles the braces so that string.Format cannot read a name as a placeholder.
        /// </summary>
        private static string MakeFormatSafe(string text)
        {
            return text.Replace("{", "{{").Replace("}", "}}");
        }
    }
}
