using BraroLin.IxbeNiaOnline.Common.Attributes;
using BraroLin.IxbeNiaOnline.Common;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
	internal enum WeightMaskType
	{
		[Description("Классическая форма")]
		ClassicForm = 1,
		[Description("Регулярное выражение")]
		Regexp = 2,
	}
}
