/*
 * Maps mobile-service DTO enums (FilterMode, Direction) to the model's next-line filter and
 * direction enums by delegating each conversion to EnumTools.EnumConverter.
 */
namespace BraroLin.IxbeNiaOnline.Server.WebService.Mobile;

using BraroLin.IxbeNiaOnline.Common.Tools;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;

internal static class EnumConverter
{
    public static NextLineFilter ToModel(FilterMode filter)
    {
        return EnumTools.EnumConverter<FilterMode, NextLineFilter>(filter);
    }

    public static NextLineDirection ToModel(Direction direction)
    {
        return EnumTools.EnumConverter<Direction, NextLineDirection>(direction);
    }
}
