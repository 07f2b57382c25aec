/*
 * A single recorded quantity entry on a document line, with its time, login, optional serial mark,
 * package and box. It can be built from an excise stamp and turned back into one.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    internal class DocumentLineOperation
    {
        public Guid Id { get; set; }
        public Guid LineId { get; set; }
        public Guid PackageId { get; set; }
        public Guid? DocumentUserId { get; set; }

        public DocumentLine Line { get; set; }
        public Decimal Quantity { get; set; }
        public DateTime Time { get; set; }
        public String UserLogin { get; set; }
        public String SerialNumber { get; set; }
        public Boolean ReadByBox { get; set; }
        public Guid? BoxId { get; set; }
        public DocumentBox Box { get; set; }
        /// <summary>
        /// Not mapped. Only PackageId is persisted, so Package is empty after loading unless it is
        /// filled in separately.
        /// </summary>
        [NotMapped]
        public Package Package { get; set; }

        public Boolean HasSerialNumber
        {
            // Treats both null and an empty string as having no serial number.
            get { return !String.IsNullOrEmpty(this.SerialNumber); }
        }

        public DocumentLineOperation()
        {
             
        }

        /// <summary>
        /// Builds a one-unit operation stamped with the current local time. LineId, Line,
        /// DocumentUserId, UserLogin and BoxId are not set here.
        /// </summary>
        public DocumentLineOperation(ExciseStamp stamp, Package package, DocumentBox box)
        {
            this.Id = Guid.NewGuid();
            this.PackageId = package.Id;
            this.Package = package;
            this.Quantity = 1;
            this.Time = DateTime.Now;
            this.SerialNumber = stamp.Mark;
            // A stamp with no ReadByPackage value is stored as false.
            this.ReadByBox = stamp.ReadByPackage ?? false;
            this.Box = box;
        }

        public ExciseStamp ToExciseStamp()
        {
            // Reverse of the stamp constructor: the serial number becomes the mark, ReadByBox
            // becomes ReadByPackage, and box numbers come from OnlineModel.JoinBoxNumbers applied
            // to Box.
            return new ExciseStamp
                       {
                           Mark = this.SerialNumber,
                           ReadByPackage = this.ReadByBox,
                           BoxNumbers = OnlineModel.JoinBoxNumbers(this.Box)
                       };
        }
    }
}
