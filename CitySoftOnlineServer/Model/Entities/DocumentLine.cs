using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using BraroLin.TeldeLin.Server.OneEsInterop;

namespace BraroLin.IxbeNiaOnline.Server.Model.Entities
{
    /// <summary>
    /// Строка документа. Количества хранятся в базовых единицах номенклатуры.
    /// </summary>
    internal class DocumentLine : INotifyPropertyChanged
    {
        private decimal _quantity;
        private decimal _quantityFact;
        private Nomenclature _nomenclature;
        private Characteristic _characteristic;
        private Package _package;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id { get; set; }
        public Guid DocumentId { get; set; }
        public int LineNumber { get; set; }
        public Guid NomenclatureId { get; set; }
        public Guid? CharacteristicId { get; set; }
        public Guid PackageId { get; set; }

        /// <summary>
        /// Only Quantity and QuantityFact raise PropertyChanged; other properties never do.
        /// </summary>
        public decimal Quantity
        {
            get { return _quantity; }
            set { _quantity = value; OnPropertyChanged("Quantity"); }
        }

        public decimal QuantityFact
        {
            get { return _quantityFact; }
            set { _quantityFact = value; OnPropertyChanged("QuantityFact"); }
        }

        public List<DocumentLineOperation> Operations { get; set; }
        public List<DocumentLineSerialNumber> SerialNumbers { get; set; }
        public List<DocumentBoxLine> BoxLines { get; set; }

        [NotMapped]
        public Nomenclature Nomenclature
        {
            get { return _nomenclature; }
            // Assigning null keeps the previous NomenclatureId, so the key and the object can
            // disagree.
            set { _nomenclature = value; if (value != null) NomenclatureId = value.Id; }
        }

        [NotMapped]
        public Characteristic Characteristic
        {
            get { return _characteristic; }
            // Assigning null keeps the old CharacteristicId; set CharacteristicId to null directly
            // to clear it.
            set { _characteristic = value; if (value != null) CharacteristicId = value.Id; }
        }

        [NotMapped]
        public Package Package
        {
            get { return _package; }
            set { _package = value; if (value != null) PackageId = value.Id; }
        }

        /// <summary>
        /// Id and the three child lists are created here, so they are never null on a new line.
        /// </summary>
        public DocumentLine()
        {
            Id = Guid.NewGuid();
            Operations = new List<DocumentLineOperation>();
            SerialNumbers = new List<DocumentLineSerialNumber>();
            BoxLines = new List<DocumentBoxLine>();
        }

        /// <summary>
        /// Создаёт строку по строке документа 1С; плановые марки становятся серийными номерами строки.
        /// </summary>
        public DocumentLine(DocumentRow row, Dictionary<string, DocumentBox> boxes)
            : this()
        {
            LineNumber = row.LineNumber;
            Quantity = row.Quantity;
            QuantityFact = row.QuantityFact;

            // A row with no plan list or no stamps yields a line without serial numbers.
            if (row.ExcisePlanList != null && row.ExcisePlanList.ExciseStamp != null)
            {
                foreach (var mark in row.ExcisePlanList.ExciseStamp)
                {
                    // Null box numbers mean the mark has no box. Otherwise the last listed number
                    // is looked up in boxes, and a number missing from the dictionary throws
                    // KeyNotFoundException.
                    var boxNumbers = OnlineModel.SplitBoxNumbers(mark.BoxNumbers);
                    SerialNumbers.Add(new DocumentLineSerialNumber
                    {
                        Line = this,
                        SerialNumber = mark.Mark,
                        Box = boxNumbers != null ? boxes[boxNumbers.Last()] : null,
                    });
                }
            }
        }

        /// <summary>
        /// Объединяет строки с одинаковыми номенклатурой и характеристикой в одну строку в базовых единицах.
        /// </summary>
        public DocumentLine(IEnumerable<DocumentLine> lines, int lineNumber)
            : this()
        {
            // The lines must not be empty, or First throws. Every line needs Package set, and the
            // first line needs Nomenclature set.
            var list = lines.ToList();
            var first = list.First();
            LineNumber = lineNumber;
            Nomenclature = first.Nomenclature;
            Characteristic = first.Characteristic;
            // The result is kept in the nomenclature's unit, so quantities are converted. For
            // example, 2 of a package with coefficient 6 plus 3 base units gives 15.
            Package = first.Nomenclature.Unit;
            Quantity = list.Sum(x => x.Quantity * x.Package.CoefficientInBaseUnits);
            QuantityFact = list.Sum(x => x.QuantityFact * x.Package.CoefficientInBaseUnits);

            // Operations and serial numbers are moved by reference. Their Line now points to the
            // merged line, while the source lines' lists still hold them.
            foreach (var line in list)
            {
                foreach (var op in line.Operations)
                {
                    op.Line = this;
                    Operations.Add(op);
                }
                foreach (var sn in line.SerialNumbers)
                {
                    sn.Line = this;
                    SerialNumbers.Add(sn);
                }
            }

            // Box lines for the same box collapse into one, and their quantities are summed as
            // stored, without package conversion.
            foreach (var group in list.SelectMany(x => x.BoxLines).GroupBy(x => x.Box))
            {
                BoxLines.Add(new DocumentBoxLine(group.Key)
                {
                    Line = this,
                    Quantity = group.Sum(x => x.Quantity),
                });
            }
        }

        public override string ToString()
        {
            return string.Format("№{0} {1}, {2}: {3} из {4}", LineNumber, Nomenclature, Characteristic, QuantityFact, Quantity);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
