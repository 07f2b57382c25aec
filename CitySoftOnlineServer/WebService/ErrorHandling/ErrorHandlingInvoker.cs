/*
 * Wraps a synchronous WCF operation invoker so that each call is logged and any exception reaches
 * the client as a FaultException. Invoke logs the inputs, calls the wrapped invoker, and then logs
 * the outputs and the return value. On failure it unwraps the exception, logs it and maps it by
 * type. Parameter counts and format strings come from an ErrorHandlingOperationInfo. The fallback
 * fault for unexpected errors comes from the UnhandledErrorFaultInfoAttribute on the service
 * class.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using log4net;
using BraroLin.IxbeNiaOnline.Common.WebService;
using BraroLin.IxbeNiaOnline.Server.Model.Exceptions;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling
{
    internal class ErrorHandlingInvoker : IOperationInvoker
    {
        private IOperationInvoker _invoker;
        private ErrorHandlingOperationInfo _operation;
        private ILog _log;
        /// <summary>
        /// Cached on the first unexpected error. It stays null until then, and it is looked up
        /// again on each error for as long as the service class lacks the attribute.
        /// </summary>
        private UnhandledErrorFaultInfoAttribute _faultInfo;

        public object[] AllocateInputs()
        {
            return _invoker.AllocateInputs();
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            try
            {
                // Values are copied into a buffer sized to the count of non-out parameters, so an
                // inputs array of any length still matches the format placeholders. The original
                // inputs array is passed to the wrapped invoker unchanged.
                var inputValues = new object[_operation.InputParameterCount];
                if (inputs != null && inputs.Length > 0)
                {
                    Array.Copy(inputs, inputValues, Math.Min(inputs.Length, _operation.InputParameterCount));
                }

                for (int i = 0; i < inputValues.Length; i++)
                {
                    if (inputValues[i] == null)
                    {
                        inputValues[i] = "null";
                    }
                }

                _log.DebugFormat(">>> {0}({1})", _operation.Name, string.Format(_operation.InputParameterFormat, inputValues));
                var result = _invoker.Invoke(instance, inputs, out outputs);
                var outputValues = new object[_operation.OutputParameterCount];
                if (outputs != null && outputs.Length > 0)
                {
                    // Two ref or out parameters give OutputParameterCount 2, so only outputs[0]
                    // and outputs[1] are formatted into {0} and {1}.
                    Array.Copy(outputs, outputValues, Math.Min(outputs.Length, _operation.OutputParameterCount));
                }

                for (int i = 0; i < outputValues.Length; i++)
                {
                    outputValues[i] = FormatValue(outputValues[i]);
                }

                _log.DebugFormat("<<< {0}({1}){2}", _operation.Name,
                    string.Format(_operation.OutputParameterFormat, outputValues),
                    _operation.HasReturnValue ? " = " + FormatValue(result) : string.Empty);

                return result;
            }
            catch (Exception exc)
            {
                // Mono отдаёт исключение метода сервиса обёрнутым в TargetInvocationException
                if (exc is System.Reflection.TargetInvocationException && exc.InnerException != null)
                {
                    exc = exc.InnerException;
                }

                _log.Error("Ошибка при вызове " + _operation.Name, exc);
                // Closes the >>> entry logged above with an empty parameter list, because there
                // are no outputs after a failure.
                _log.Debug("<<< " + _operation.Name + "()");

                // Faults already meant for the client are passed through unchanged.
                if (exc is FaultException)
                {
                    throw exc;
                }

                if (exc is BusinessLogicException)
                {
                    throw (exc as BusinessLogicException).ToFaultException();
                }

                // A paused COM connection becomes a fault with the ComConnectionIsPaused code and
                // the exception's own message.
                if (exc is ComConnectionIsPausedException)
                {
                    throw new FaultException(new FaultReason(exc.Message), new FaultCode(FaultCodes.ComConnectionIsPaused));
                }

                if (_faultInfo == null)
                {
                    _faultInfo = instance.GetType().GetCustomAttributes(typeof(UnhandledErrorFaultInfoAttribute), true).Cast<UnhandledErrorFaultInfoAttribute>().FirstOrDefault();
                }

                // No fault can be built without the attribute, so a plain Exception naming the
                // class and the contract is thrown instead.
                if (_faultInfo == null)
                {
                    throw new Exception(string.Format("Реализация {0} контракта {1} должна иметь атрибут [UnhandledErrorFaultInfo].", instance.GetType().FullName, _operation.ContractName));
                }

                // The client receives only the configured reason and code, while the original
                // message is kept in the log.
                throw new FaultException(new FaultReason(_faultInfo.FaultReason), new FaultCode(_faultInfo.FaultCode));
            }
        }

        public IAsyncResult InvokeBegin(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            throw new NotSupportedException();
        }

        public object InvokeEnd(object instance, out object[] outputs, IAsyncResult result)
        {
            throw new NotSupportedException();
        }

        public bool IsSynchronous
        {
            get { return true; }
        }

        public ErrorHandlingInvoker(ErrorHandlingOperationInfo operation, IOperationInvoker invoker)
        {
            // Only synchronous invokers are accepted, because exception handling exists only in
            // Invoke. InvokeBegin and InvokeEnd both throw NotSupportedException.
            if (!invoker.IsSynchronous)
            {
                throw new Exception("Асинхронные вызовы в настоящий момент не поддерживаются. Для добавления этой поддержки нужно добавить обработку исключений в ErrorHandlingInvoker.InvokeBegin/InvokeEnd.");
            }

            _invoker = invoker;
            _operation = operation;
            _log = Program.GetLogger(GetType());
        }

        /// <summary>
        /// Strings are quoted and arrays are shown as element type plus length, so an int array of
        /// 3 gives System.Int32[3]. Multi-dimensional arrays report only their first dimension.
        /// </summary>
        private static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is string)
            {
                return "\"" + value.ToString() + "\"";
            }

            if (value is Array)
            {
                var name = value.GetType().GetElementType().FullName;
                int count = (value as Array).GetLength(0);
                return string.Format("{0}[{1}]", name, count);
            }

            return value.ToString();
        }
    }
}
