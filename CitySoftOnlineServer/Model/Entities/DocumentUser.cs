/*
 * Records a user on a device working on a document since DateStarted. OnHold marks a paused entry,
 * and Document.IsInWorkOrOnHold still counts it. Every instance gets a new Id in the constructor.
 */
using System;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class DocumentUser
    {
        public Guid Id { get; set; }


        public Guid DocumentId { get; set; }
        public String UserLogin { get; set; }
        public String DeviceId { get; set; }
        public DateTime DateStarted { get; set; }
        public Boolean OnHold { get; set; }


        public Document Document { get; set; }
        public User User { get; set; }


        public DocumentUser()
        {
            this.Id = Guid.NewGuid();
        }
    }
}
