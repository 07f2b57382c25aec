/*
 * Three size modes, Exact, Stretch and Auto; AutoSize shares Auto's value, two.
 */
namespace BraroLin.TeldeLin.Mobile.Client.Layouts
{
    public enum SizeMode
    {
        Exact,
        Stretch,
        Auto,
        AutoSize = Auto,
    }
}
