using System.ComponentModel.DataAnnotations;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Настройка сервера, хранящаяся в базе данных (пароль диспетчера и т. п.).
    /// </summary>
    internal class Setting
    {
        /// <summary>
        /// Key is the primary key, so each setting holds one value.
        /// </summary>
        [Key]
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
