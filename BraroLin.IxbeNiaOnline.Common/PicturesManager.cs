/*
 * Three picture size choices: large, small and preview, without display texts.
 */
namespace BraroLin.IxbeNiaOnline.Common
{
    public enum PictureSize
    {
        Large,
        Small,
        Preview
    }
}
