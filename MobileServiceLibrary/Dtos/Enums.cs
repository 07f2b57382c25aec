namespace BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos
{
	public enum Direction
	{
		Forward,
		Back
	}

	/// <summary>
	/// Enum members travel by name, so renaming one changes the wire format.
	/// </summary>
	public enum FilterMode
	{
		All,
		Uncompleted,
		Discrepancies
	}

	public enum DocumentUserStatus
	{
		Working,
		Holding,

		// Имена, под которыми те же состояния читает сервер
		Normal = Working,
		OnHold = Holding
	}
	
	/// <summary>
	/// Test NoDiscrepancies by equality, because HasFlag with zero is always true. A value of 3
	/// sets both flags.
	/// </summary>
	[System.Flags]
	public enum DocumentState
	{
		NoDiscrepancies = 0,
		OverdeliveryLines = 0x1,
		IncompleteLines = 0x2,

		// Имена, под которыми те же флаги читает сервер
		None = NoDiscrepancies,
		HasLinesWithQuantityAboveExpected = OverdeliveryLines,
		HasLinesWithQuantityBelowExpected = IncompleteLines
	}
}
