namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	public enum Direction
	{
		Forward,
		Back
	}

	public enum FilterMode
	{
		All,
		Uncompleted,
		Discrepancies
	}

	public enum DocumentUserStatus
	{
		Working,
		Holding
	}
	
	[System.Flags]
	public enum DocumentState
	{
		NoDiscrepancies = 0,
		OverdeliveryLines = 0x1,
		IncompleteLines = 0x2
	}
}
