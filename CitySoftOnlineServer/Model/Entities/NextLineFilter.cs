/*
 * Options for choosing the next document line: which lines qualify and the direction to move.
 */
namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
	internal enum NextLineFilter
	{
		All = 0,
		Uncompleted = 1,
		Discrepancies = 2,
	}

	internal enum NextLineDirection
	{
		Forward = 0,
		Back = 1,
	}
}
