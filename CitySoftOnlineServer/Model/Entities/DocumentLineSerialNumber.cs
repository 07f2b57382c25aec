using System;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Плановый серийный номер (акцизная марка) строки документа.
    /// </summary>
    internal class DocumentLineSerialNumber
    {
        public Guid Id { get; set; }
        public Guid LineId { get; set; }
        public DocumentLine Line { get; set; }
        public string SerialNumber { get; set; }
        public Guid? BoxId { get; set; }
        public DocumentBox Box { get; set; }

        /// <summary>
        /// Id is generated here so a new plan mark has a key before it is saved.
        /// </summary>
        public DocumentLineSerialNumber()
        {
            Id = Guid.NewGuid();
        }
    }
}
