namespace BraroLin.TeldeLin.Mobile.Client.Forms.Common
{
    /// <summary>
    /// Период отбора документов.
    /// </summary>
    public class DateRange
    {
        public enum RangeType
        {
            Month
        }
    }
}
