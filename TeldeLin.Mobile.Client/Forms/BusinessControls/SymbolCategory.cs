/*
 * Two symbol categories: Integers, set explicitly to zero, and FloatNumbers, which follows as one.
 */
namespace BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls
{
    public enum SymbolCategory
    {
        Integers = 0x0,
        FloatNumbers
    }
}
