/*
 * Gives a service class the fault code and reason that ErrorHandlingInvoker sends for otherwise
 * unmapped exceptions.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Server.WebService.ErrorHandling
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    internal class UnhandledErrorFaultInfoAttribute : Attribute
    {
        public string FaultCode { get; set; }
        public string FaultReason { get; set; }
    }
}
