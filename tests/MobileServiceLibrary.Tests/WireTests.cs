using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using BraroLin.IxbeNiaOnline.Common;
using BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos;
using Xunit;
using Terminal = BraroLin.TeldeLin.Mobile.Client.WebService;

namespace MobileServiceLibrary.Tests
{
    public class WireTests
    {
        /// <summary>
        /// This is the namespace the terminal's web reference reads the DTOs from.
        /// </summary>
        private const string DtosNamespace = "http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos";

        // Сервер пишет DataContractSerializer'ом, терминал читает XmlSerializer'ом своей веб-ссылки
        private static T ReadOnTerminal<T>(object serverDto)
        {
            var stream = new MemoryStream();
            new DataContractSerializer(serverDto.GetType()).WriteObject(stream, serverDto);
            stream.Position = 0;
            // XmlSerializer is given a root element named after the type and placed in the data
            // contract namespace, matching what DataContractSerializer writes.
            return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(typeof(T).Name) { Namespace = DtosNamespace }).Deserialize(stream);
        }

        [Fact]
        public void TerminalReadsTheSessionAndDocumentTheServerWrites()
        {
            var session = new SessionDto
            {
                User = new UserDto { Login = "kladovshik", FullName = "Кладовщик" },
                SessionId = Guid.NewGuid(),
                DemoMode = true,
                AvailableModes = new[] { DocumentType.Inventory, DocumentType.ArbitraryScanning },
                ServerVersion = "1.4.39.1076",
                CurrentDocument = new DocumentDto
                {
                    Id = Guid.NewGuid(),
                    Date = new DateTime(2026, 12, 10, 9, 30, 0),
                    Number = "0001",
                    DocumentType = DocumentType.Income,
                    FillMode = DocumentFillMode.Plan,
                    LineCount = 3,
                    CargoSender = new EgaisCompanyDto { Code = "030000123456" },
                    TypeInfo = new DocumentTypeNameDto { TypeName = "ПоступлениеТоваровУслуг" },
                },
            };

            var read = ReadOnTerminal<Terminal.SessionDto>(session);

            // Guids reach the terminal as strings.
            Assert.Equal(session.SessionId.ToString(), read.SessionId);
            Assert.True(read.DemoMode);
            Assert.Equal("1.4.39.1076", read.ServerVersion);
            Assert.Equal("kladovshik", read.User.Login);
            // имена-синонимы сервера приходят на терминал под именами его перечислений
            Assert.Equal(new[] { Terminal.DocumentType.Inventory, Terminal.DocumentType.VirtualDocument }, read.AvailableModes);
            var document = read.CurrentDocument;
            Assert.Equal(session.CurrentDocument.Id.ToString(), document.Id);
            Assert.Equal(new DateTime(2026, 12, 10, 9, 30, 0), document.Date);
            Assert.Equal("0001", document.Number);
            // Income arrives as Acceptance and Plan as Correction.
            Assert.Equal(Terminal.DocumentType.Acceptance, document.DocumentType);
            Assert.Equal(Terminal.DocumentFillMode.Correction, document.FillMode);
            Assert.Equal(3, document.LineCount);
            Assert.Equal("030000123456", document.CargoSender.Code);
            Assert.Equal("ПоступлениеТоваровУслуг", document.TypeInfo.TypeName);
        }

        [Fact]
        public void LineEqualsItsCopyFromTheWireUntilItsQuantityChanges()
        {
            var line = new DocumentLineDto
            {
                Id = Guid.NewGuid(),
                LineNumber = 2,
                GivenQty = 10,
                FactQty = 4,
                Nomenclature = new NomenclatureDto { Id = Guid.NewGuid(), Name = "Сок яблочный" },
                Package = new PackageDto { Id = Guid.NewGuid(), Name = "шт" },
            };
            var stream = new MemoryStream();
            // The serializer is built for the base type WatchableObject. Reading back a
            // DocumentLineDto therefore shows that the subclass survives the round trip.
            var serializer = new DataContractSerializer(typeof(WatchableObject));
            serializer.WriteObject(stream, line);
            stream.Position = 0;
            var copy = (DocumentLineDto)serializer.ReadObject(stream);

            // The object overload of Equals is called. It compares content, so the copy is equal
            // until a quantity differs.
            Assert.True(line.Equals((object)copy));
            copy.FactQty = 5;
            Assert.False(line.Equals((object)copy));
        }
    }
}
