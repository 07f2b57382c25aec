using System;
using BraroLin.TeldeLin.Common;
using BraroLin.TeldeLin.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.TeldeLin.Dispatcher.QuareRix.Wrappers
{
    public class WeightMaskRow
    {
        public WeightMaskDto WeightMask { get; set; }

        public String TypeDescription
        {
            get { return WeightMask.Type.Description(); }
        }

        public WeightMaskRow(WeightMaskDto dto)
        {
            WeightMask = dto;
        }
    }
}
