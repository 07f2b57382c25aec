using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Упаковка (короб, палета) документа; упаковки вкладываются друг в друга.
    /// </summary>
    internal class DocumentBox
    {
        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public Document Document { get; set; }
        public Guid? ParentBoxId { get; set; }
        [InverseProperty("ChildBoxes")]
        public DocumentBox ParentBox { get; set; }
        [InverseProperty("ParentBox")]
        public List<DocumentBox> ChildBoxes { get; set; }
        public string BoxNumber { get; set; }
        public bool IsProcessed { get; set; }

        /// <summary>
        /// Not mapped: holds only lines added in memory, and starts empty.
        /// </summary>
        [NotMapped]
        public List<DocumentBoxLine> BoxLines { get; set; }

        public DocumentBox()
        {
            Id = Guid.NewGuid();
            ChildBoxes = new List<DocumentBox>();
            BoxLines = new List<DocumentBoxLine>();
        }

        /// <summary>
        /// Links both ways, setting ParentBox and adding this box to the parent's ChildBoxes; a
        /// null parent gives a top-level box.
        /// </summary>
        public DocumentBox(string boxNumber, DocumentBox parentBox)
            : this()
        {
            BoxNumber = boxNumber;
            ParentBox = parentBox;
            if (parentBox != null)
            {
                parentBox.ChildBoxes.Add(this);
            }
        }

        /// <summary>
        /// Вложенные упаковки всех уровней, без самой упаковки.
        /// </summary>
        public List<DocumentBox> GetDescendantBoxes()
        {
            // Depth-first, each child before its own nested boxes; the nesting must not form a
            // cycle or the recursion never ends.
            return ChildBoxes.SelectMany(x => new[] { x }.Concat(x.GetDescendantBoxes())).ToList();
        }

        /// <summary>
        /// Упаковка вместе со всеми вложенными в неё упаковками.
        /// </summary>
        public List<DocumentBox> GetAllDescendantBoxes()
        {
            var result = new List<DocumentBox> { this };
            result.AddRange(GetDescendantBoxes());
            return result;
        }

        /// <summary>
        /// Количество бутылок (единиц товара) в упаковке и во всех вложенных.
        /// </summary>
        public decimal GetAllBottlesQuantity()
        {
            // Sums line quantities over this box and every nested box, e.g. 6 in the box plus 12
            // in a child gives 18.
            return GetAllDescendantBoxes().SelectMany(x => x.BoxLines).Sum(x => x.Quantity);
        }

        public override string ToString()
        {
            return BoxNumber;
        }
    }
}
