using System;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Количество товара строки документа в упаковке.
    /// </summary>
    internal class DocumentBoxLine
    {
        public Guid Id { get; set; }
        public Guid BoxId { get; set; }
        public DocumentBox Box { get; set; }
        public Guid LineId { get; set; }
        public DocumentLine Line { get; set; }
        public decimal Quantity { get; set; }

        public DocumentBoxLine()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>
        /// Sets only Box; BoxId, LineId and Quantity keep their defaults, and the box's BoxLines
        /// list is not updated.
        /// </summary>
        public DocumentBoxLine(DocumentBox box)
            : this()
        {
            Box = box;
        }
    }
}
