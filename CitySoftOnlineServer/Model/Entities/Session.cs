/*
 * Login session of a user on a device. It records the start time and demo flag, and optionally the
 * current document through the DocumentId foreign key.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLin.IxbeNiaOnline.Common;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class Session
    {
        public Guid Id { get; set; }
        public String UserLogin { get; set; }
        public User User { get; set; }

        public String DeviceId { get; set; }
        public Guid? DocumentId { get; set; }
        [ForeignKey("DocumentId")]
        public Document CurrentDocument { get; set; }
        public DateTime DateStarted { get; set; }
        public Boolean DemoMode { get; set; }

        /// <summary>
        /// Not mapped, so it is not persisted and must be set again after loading.
        /// </summary>
        [NotMapped]
        public DocumentType[] AvailableModes { get; set; }

        public Session()
        {
        }
    }
}
