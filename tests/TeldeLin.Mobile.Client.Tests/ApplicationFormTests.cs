using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BraroLin.Barcode;
using BraroLin.Terminal;
using BraroLin.TeldeLin.Mobile.Client.Forms;
using BraroLin.TeldeLin.Mobile.Client.Forms.BusinessControls;
using BraroLin.TeldeLin.Mobile.Client.Services;
using BraroLin.TeldeLin.Mobile.Client.Services.BarcodeScannerService;
using Xunit;

namespace TeldeLin.Mobile.Client.Tests
{
    /// <summary>
    /// Форма терминала и её поля ввода со сканером (сканер терминала здесь — запись его состояния).
    /// </summary>
    [Collection("Сканер терминала")]
    public class ApplicationFormTests
    {
        private readonly Scanner _scanner = new Scanner();

        public ApplicationFormTests()
        {
            ServiceLocator.AddService("BarcodeScanner", _scanner);
        }

        [Fact]
        public void ScannerStaysOnForSelectionFieldThatTakesBarcodes()
        {
            using (var form = new SelectionForm())
            {
                form.Show();

                Assert.True(_scanner.On);
            }
        }

        [Fact]
        public void RejectedInputIsNotPassedOn()
        {
            using (var form = new ApplicationForm())
            {
                var textBox = new TextBox();
                var label = new Label();
                form.Controls.Add(textBox);
                form.Controls.Add(label);
                var field = new InputField("Code") { TextBox = textBox, Label = label, InputSource = InputSources.Keyboard | InputSources.BarcodeScanner };
                var inputted = new List<string>();
                field.Validating += (s, e) => { if (e.Text == "bad") e.InvalidMessage = "Неверный код"; };
                field.Inputted += (s, e) => inputted.Add(e.Text);

                field.RaiseInputted(new InputtedEventArgs { Source = InputSources.BarcodeScanner, Text = "bad" });
                field.RaiseInputted(new InputtedEventArgs { Source = InputSources.BarcodeScanner, Text = "good" });

                Assert.Equal(new[] { "good" }, inputted);
                Assert.Equal("good", textBox.Text);
            }
        }

        private class SelectionForm : ApplicationForm
        {
            public SelectionForm()
            {
                var phase = new Phase("Pick", "Выберите");
                var comboBox = new ComboBox();
                var label = new Label();
                Controls.Add(comboBox);
                Controls.Add(label);
                var field = new SelectionField("Pick") { ComboBox = comboBox, Label = label, InputSource = InputSources.BarcodeScanner | InputSources.Keyboard };
                field.AvailablePhases.Add(phase);
                field.InputSinkPhases.Add(phase);
                BusinessControls.Add(field);
                CurrentPhase = phase;
            }
        }

        internal class Scanner : IBarcodeScanningService
        {
            public bool On;
            public event EventHandler<BarcodeReadEventArgs> BarcodeScanned { add { } remove { } }
            public void TurnOnScanner(bool onlySpecialBarcodeRead) { On = true; }
            public void TurnOnScanner() { On = true; }
            public void TurnOffScanner(bool allowToReadSpecialBarcode) { if (!allowToReadSpecialBarcode) On = false; }
            public void TurnOffScanner() { On = false; }
            public void SetSymbologies(IDictionary<Symbology, bool> symbologies) { }
            public void Start() { }
            public void Stop() { }
        }
    }
}
