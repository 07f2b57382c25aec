/*
 * Scheduled task contract: computes the next run time from the last successful run, which is null
 * if there was none, and Run performs the task.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Server.RecurrentOperations
{
	internal interface IRecurrentOperation
	{
		DateTime GetNextRunTime( DateTime? lastSuccessfulRunTime );
		void Run();
	}
}
