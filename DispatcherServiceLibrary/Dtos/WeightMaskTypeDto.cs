using BraroLin.IxbeNiaOnline.Common.Attributes;

namespace BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos
{
    public enum WeightMaskTypeDto
    {
        [Description("Классическая форма")]
        Classic = 1,
        [Description("Регулярное выражение")]
        Regexp = 2
    }
}
