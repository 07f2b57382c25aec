using System.Collections.Generic;
using System.Linq;
using BraroLin.IxbeNiaOnline.Dispatcher.DispatcherServiceLibrary.Dtos;
using BraroLin.IxbeNiaOnline.Server.Model.Entities;

namespace BraroLin.IxbeNiaOnline.Server.WebService.Dispatcher
{
    /// <summary>
    /// Преобразует объекты модели в объекты передачи данных веб-сервиса диспетчера.
    /// </summary>
    internal static class DtoConverter
    {
        /// <summary>
        /// A null session gives ActiveSession null. The user fields are copied as they are.
        /// </summary>
        public static UserDto ToDto(User user, Session session)
        {
            return new UserDto
            {
                Login = user.Login,
                Enabled = user.Enabled,
                ActiveSession = session == null ? null : new SessionDto
                {
                    DeviceId = session.DeviceId,
                    DemoMode = session.DemoMode,
                },
            };
        }

        /// <summary>
        /// Each document user is paired with the first session in sessions whose User is that user.
        /// A user with no session gets ActiveSession null. sessions must not be null, and an empty
        /// DocumentUsers gives an empty Users array.
        /// </summary>
        public static DocumentDto ToDto(Document document, List<Session> sessions)
        {
            return new DocumentDto
            {
                Id = document.Id,
                Number = document.Number,
                Date = document.Date,
                DocumentType = document.DocumentType,
                ArchiveStatus = document.ArchiveStatus,
                Progress = document.GetProgress(),
                Users = document.DocumentUsers
                    .Select(x => ToDto(x.User, sessions.FirstOrDefault(s => s.User == x.User)))
                    .ToArray(),
            };
        }

        /// <summary>
        /// A null Nomenclature or Characteristic stays null. Package and the unit go through the
        /// private ToDto, which maps null to null.
        /// </summary>
        public static DocumentLineDto ToDto(DocumentLine line)
        {
            return new DocumentLineDto
            {
                LineNumber = line.LineNumber,
                GivenQty = line.Quantity,
                FactQty = line.QuantityFact,
                Nomenclature = line.Nomenclature == null ? null : new NomenclatureDto
                {
                    Id = line.Nomenclature.Id,
                    Name = line.Nomenclature.Name,
                    Unit = ToDto(line.Nomenclature.Unit),
                },
                Characteristic = line.Characteristic == null ? null : new CharacteristicDto
                {
                    Id = line.Characteristic.Id,
                    Name = line.Characteristic.Name,
                },
                Package = ToDto(line.Package),
            };
        }

        public static BarcodeDto ToDto(Barcode barcode)
        {
            return new BarcodeDto
            {
                BarcodeText = barcode.BarcodeText,
            };
        }

        /// <summary>
        /// The type is cast by numeric value, so WeightMaskTypeDto must keep the same numbers as
        /// the model enum.
        /// </summary>
        public static WeightMaskDto ToDto(WeightMask weightMask)
        {
            return new WeightMaskDto
            {
                Id = weightMask.Id,
                Name = weightMask.Name,
                Type = (WeightMaskTypeDto)weightMask.Type,
                MaskText = weightMask.MaskText,
            };
        }

        /// <summary>
        /// Null in, null out, so callers may pass an optional package directly.
        /// </summary>
        private static PackageDto ToDto(Package package)
        {
            return package == null ? null : new PackageDto
            {
                Id = package.Id,
                Name = package.Name,
            };
        }
    }
}
