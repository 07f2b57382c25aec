/*
 * Times delegate calls in seconds using the device tick counter. Each Get method reads the timer
 * before and after the call, stores the difference in the shared static LastResult and returns it.
 * Each Measure method wraps a Get method and also writes the elapsed time to Trace.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace BraroLin.Common
{
  class Performance
  {
    [DllImport("coredll")]
    public static extern uint GetTickCount();

    public static double LastResult { get; private set; }


    public static double GetMethodExecutionTime(MeasuredMethodDelegate method)
    {
      var startTimer = GetTimer();
      method();
      var endTimer = GetTimer();

      var result = endTimer - startTimer;
      LastResult = result;
      return result;
    }

    public static double GetFunctionExecutionTime<T>(MeasuredFunctionDelegate<T> function, out T result)
    {
      var startTimer = GetTimer();
      result = function();
      var endTimer = GetTimer();

      var functionResult = endTimer - startTimer;
      LastResult = functionResult;
      return functionResult;
    }

    public static double MeasureMethod(string methodName, MeasuredMethodDelegate method)
    {
      var functionResult = GetMethodExecutionTime(method);
      Trace.WriteLine(string.Format(" ∆ {0} = {1:N3} s", methodName, functionResult));
      return functionResult;
    }

    public static T MeasureFunction<T>(string methodName, MeasuredFunctionDelegate<T> function)
    {
      T result;
      var functionResult = GetFunctionExecutionTime(function, out result);
      Trace.WriteLine(string.Format(" ∆ {0} = {1:N3} s", methodName, functionResult));
      return result;
    }

    private static double GetTimer()
    {
      // GetTickCount counts milliseconds, so multiplying by 0.001 gives seconds. For example, a
      // call that starts at 120000 ticks and ends at 121250 ticks yields 1.25, which the N3 format
      // prints as 1.250.
      return GetTickCount() * 0.001;
    }


  }
}
