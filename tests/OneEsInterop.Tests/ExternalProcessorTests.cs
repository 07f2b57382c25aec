using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BraroLin.TeldeLin.Server.OneEsInterop;
using BraroLin.TeldeLin.Server.OneEsInterop.Factory;
using BraroLin.TeldeLin.Server.OneEsInterop.Proxy;
using Xunit;

namespace OneEsInterop.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test works on its own copy of the base in
    /// a fresh temp folder. Writes in one test never reach another. Dispose deletes the copy
    /// recursively.
    /// </summary>
    public class ExternalProcessorTests : IDisposable
    {
        const string InventoryType = "ИнвентаризацияТоваровНаСкладе";
        readonly string _baseDir;

        public ExternalProcessorTests()
        {
            _baseDir = Path.Combine(Path.GetTempPath(), "onees-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_baseDir);
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Base", "OneEsData.xml"), Path.Combine(_baseDir, "OneEsData.xml"));
        }

        public void Dispose()
        {
            Directory.Delete(_baseDir, true);
        }

        /// <summary>
        /// The last flag is the process bitness when throughProxy is false and its opposite when it
        /// is true. For example, in a 64-bit run, throughProxy = true passes false.
        /// ReadsCataloguesAndDocumentLines checks that this choice yields a ProxyClient.
        /// </summary>
        IExternalProcessor Create(bool throughProxy, bool isApp = false, string baseDir = null)
        {
            return ExternalProcessorFactory.Create(isApp ? "OneEs.Application, OneEs" : "OneEs.ComConnector, OneEs", isApp,
                "File=\"" + (baseDir ?? _baseDir) + "\";Usr=\"Администратор\"",
                typeof(OneEs.ComConnector).Assembly.Location, Environment.Is64BitProcess != throughProxy, "83", new Version(8, 3, 10));
        }

        static DocumentItem Inventory(IExternalProcessor processor)
        {
            // The range covers all of 2026. Single fails unless the base holds exactly one
            // inventory document there.
            return processor.GetDocuments(InventoryType, new DateTime(2026, 1, 1), new DateTime(2027, 1, 1)).Single();
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ReadsCataloguesAndDocumentLines(bool throughProxy, bool isApp)
        {
            using (var processor = Create(throughProxy, isApp))
            {
                Assert.Equal(throughProxy, processor is ProxyClient);
                Assert.Equal(new[] { "Администратор", "Кладовщик" }, processor.GetUsers().Select(x => x.Name));
                var nomenclatures = processor.GetNomenclatures(null);
                Assert.Equal(5, nomenclatures.Count);
                var wine = nomenclatures.Single(x => x.IsAlco);
                Assert.Equal(new[] { "403" }, wine.AlcoholCodes.AlcoholCode);
                // номенклатура без группы попадает в группу LostReference, которая есть в полном списке групп
                var bag = nomenclatures.Single(x => x.Name == "Пакет-майка");
                Assert.Equal(ExternalProcessor.LostReference.ToString(), bag.GroupRef);
                Assert.Contains(processor.GetNomenclatureGroups(null), x => x.Reference == bag.GroupRef);
                var milk = nomenclatures.Single(x => x.UsePackages);
                Assert.Equal(12m, processor.GetPackages(milk.Reference).Single(x => x.ParentRef != null).Coefficient);
                Assert.NotEmpty(processor.GetNomenclaturePicture(milk.Reference));
                // Milk must own both barcodes, one found by each code.
                Assert.Equal(2, processor.GetBarcodes("4600000000024").Concat(processor.GetBarcodes("4600000000017")).Count(x => x.NomenclatureRef == milk.Reference));

                var document = Inventory(processor);
                var lines = processor.GetDocumentLines("Inventory", InventoryType, null, document.Reference);
                // Line order and the fractional 2.5 must come back exactly as stored in the base.
                Assert.Equal(new[] { 10m, 5m, 2.5m }, lines.Select(x => x.Quantity));
                Assert.NotNull(lines[1].CharacteristicRef);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void WrittenDocumentReadsBackChanged(bool throughProxy)
        {
            using (var processor = Create(throughProxy))
            {
                var document = Inventory(processor);
                // The lock is taken with the version just read. Writing changes the document, so a
                // later lock with this same version must be refused.
                processor.LockDocument(document.TypeName, document.Reference, document.Version);
                var lines = processor.GetDocumentLines("Inventory", InventoryType, "Товары", document.Reference);
                lines[0].QuantityFact = 7;
                lines[0].ExciseFactList = new ExciseList { ExciseStamp = new[] { new ExciseStamp { Mark = "MARK-1", ReadByPackage = true, BoxNumbers = "B1" } } };
                processor.WriteDocumentLines("Inventory", InventoryType, "Товары", document.Reference, lines.ToArray());
                processor.UnlockDocument(document.TypeName, document.Reference);

                // документ изменён: старая версия больше не блокируется
                var error = Assert.Throws<OneEsException>(() => processor.LockDocument(document.TypeName, document.Reference, document.Version));
                Assert.Contains("изменён", error.OriginalMessage);
            }
            // изменения записаны в файл базы
            using (var processor = Create(false))
            {
                // A fresh connection without the proxy reads the base file again, so it sees only
                // what was actually written.
                var line = processor.GetDocumentLines("Inventory", InventoryType, "Товары", Inventory(processor).Reference)[0];
                Assert.Equal(7m, line.QuantityFact);
                Assert.Equal("MARK-1", line.ExciseFactList.ExciseStamp.Single().Mark);
                Assert.Equal("Молоко 3,2% 1 л", processor.GetExciseMarkNomenclature("MARK-1").Name);
            }
        }

        [Fact]
        public void FaultInProxyReachesCallerWithOneEsMessage()
        {
            using (var processor = Create(true))
            {
                // Guid.Empty is used as a reference no document in the base has. The message must
                // match its format exactly, with the type name and the reference.
                var error = Assert.Throws<OneEsException>(() => processor.GetDocumentLines("Inventory", InventoryType, null, Guid.Empty.ToString()));
                Assert.Equal("GetDocumentLines", error.Method);
                Assert.Equal(string.Format("Документ {0} {1} не найден", InventoryType, Guid.Empty), error.OriginalMessage);
                // после ошибки сессия прокси продолжает работать
                Assert.Equal(2, processor.GetUsers().Count);
            }
        }
    
        [Fact]
        public void ConcurrentCallsThroughProxyGetTheirOwnAnswers()
        {
            using (var processor = Create(true))
            {
                // как сервер: синхронизация и вызовы терминалов идут к 1С одновременно из разных потоков
                Parallel.For(0, 200, new ParallelOptions { MaxDegreeOfParallelism = 8 }, i =>
                {
                    if (i % 2 == 0)
                        Assert.Equal(2, processor.GetUsers().Count);
                    else
                        Assert.Equal(5, processor.GetNomenclatures(null).Count);
                });
            }
        }

        [Fact]
        public void WriteDocIncomeCreatesDocumentWithHeader()
        {
            using (var processor = Create(false))
            {
                var header = processor.WriteDocIncome(new DocIncomeHeader { Date = new DateTime(2026, 12, 5), StorageRef = "st", PartnerRef = "p" });
                Assert.False(string.IsNullOrEmpty(header.Reference));
                Assert.Equal("ПриобретениеТоваровУслуг", header.TypeName);
                Assert.Equal("st", header.StorageRef);
                var document = processor.GetDocuments(header.TypeName, new DateTime(2026, 12, 5), new DateTime(2026, 12, 6)).Single();
                Assert.Equal(header.Number, document.Number);
                processor.DeleteDocIncome(header.Reference);
                // Across the whole date range, no document of this type may remain after the
                // delete.
                Assert.Empty(processor.GetDocuments(header.TypeName, DateTime.MinValue, DateTime.MaxValue));
            }
        }

        [Fact]
        public void PauseReleasesConnectionAndResumeReadsBaseAgain()
        {
            using (var processor = Create(false))
            {
                processor.Pause();
                Assert.Throws<ComConnectionIsPausedException>(() => processor.GetUsers());
                var dataFile = Path.Combine(_baseDir, "OneEsData.xml");
                // The base file is changed while the connection is paused. The new name after
                // Resume shows that the base was read again.
                File.WriteAllText(dataFile, File.ReadAllText(dataFile).Replace("<Name>Кладовщик</Name>", "<Name>Кладовщик2</Name>"));
                processor.Resume();
                Assert.Contains(processor.GetUsers(), x => x.Name == "Кладовщик2");
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ConnectErrorComesWithOneEsMessage(bool throughProxy)
        {
            // The "missing" folder is never created. Both the direct and the proxy path must
            // report the failure as OneEsException carrying the message.
            var error = Assert.Throws<OneEsException>(() => Create(throughProxy, baseDir: Path.Combine(_baseDir, "missing")));
            Assert.StartsWith("Информационная база не обнаружена", error.OriginalMessage);
        }
    }
}
