/*
 * Wraps a weight mask DTO for display, adding its type as description text; unlike the other row
 * wrappers, the DTO can be swapped through a public setter.
 */
using System;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;

namespace BraroLin.IxbeNiaOnline.Dispatcher.QuareRix.Wrappers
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
