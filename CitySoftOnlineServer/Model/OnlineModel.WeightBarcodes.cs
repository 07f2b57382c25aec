/*
 * Turns scanned weight barcodes into items with quantities using the configured weight masks. The
 * mask add, update and delete methods pass the caller's lock token on to the mask provider.
 * ParseByWeightMasks runs every mask's regex over the scanned text. Each match gets a quantity and
 * collects items from two sources: weight codes and ordinary barcode lookup.
 */
namespace BraroLin.IxbeNiaOnline.Server.Model
{
    using Entities;
    using Mobile.MobileServiceLibrary.Dtos;
    using Mobile.MobileServiceLibrary.Results;
    using Synchronization;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using WebService.Mobile;

    internal partial class OnlineModel
    {
        internal WeightMask[] GetWeightMasks(ReadLock reader)
        {
            return _weightMasks.GetAll();
        }

        internal void AddWeightMask(WriteLock writer, WeightMask weightMask)
        {
            _weightMasks.AddWeightMask(writer, weightMask);
        }

        internal void UpdateWeightMask(WriteLock writer, WeightMask weightMask)
        {
            _weightMasks.UpdateWeightMask(writer, weightMask);
        }

        internal void DeleteWeightMask(WriteLock writer, Guid weightMaskId)
        {
            _weightMasks.DeleteWeightMask(writer, weightMaskId);
        }

        /// <summary>
        /// Every matching mask adds its own entries, so one scan can yield several results. An
        /// empty list means no mask matched, or no matching mask led to any weight code or barcode.
        /// </summary>
        internal List<BarcodeAndQty> ParseByWeightMasks(string barcodeText)
        {
            var result = new List<BarcodeAndQty>();
            foreach (var mask in _weightMasks.GetAll())
            {
                var match = mask.Regexp.Match(barcodeText);
                if (match.Success)
                {
                    var codeGroup = match.Groups[Consts.WeightMask.GroupCode];
                    var qtyGroup = match.Groups[Consts.WeightMask.GroupQty];
                    var weightGroup = match.Groups[Consts.WeightMask.GroupWeight];
                    var nodeGroup = match.Groups[Consts.WeightMask.GroupNode];

                    decimal qty;
                    // An explicit quantity group wins. Otherwise the weight group is read as
                    // thousandths, e.g. "1250" becomes 1.25. If neither group parses (an unmatched
                    // group's value is empty), the whole parse throws, even if other masks would
                    // have matched.
                    if (!decimal.TryParse(qtyGroup.Value, out qty))
                    {
                        if (decimal.TryParse(weightGroup.Value, out qty))
                        {
                            qty = qty / (decimal)1000;
                        }
                        else
                        {
                            _log.Error("ШК " + barcodeText + " разобран с ошибкой маской " + mask.MaskText);
                            throw new Exception($"ШК {barcodeText} разобран с ошибкой маской {mask.MaskText}");
                        }
                    }

                    // The weight code id is the node text followed by the code text, e.g. node "2"
                    // and code "00123" look up "200123". This lookup runs only when the node group
                    // took part in the match.
                    if (nodeGroup.Success)
                    {
                        var weightBarcodes = _weightCodes.GetAll()
                        .Where(wc => wc.Id == (nodeGroup.Value + codeGroup.Value))
                        .Select(wc =>
                        {
                            // Guid.Parse throws on a malformed reference. A missing nomenclature
                            // yields null through "?.", and the characteristic and package stay
                            // null when their references are empty.
                            var nomenclature = GetNomenclature(Guid.Parse(wc.NomenclatureRef))?.ToDto(false);
                            CharacteristicDto characteristic = null;
                            if (!string.IsNullOrEmpty(wc.CharacteristicRef))
                                characteristic = GetCharacteristic(Guid.Parse(wc.CharacteristicRef))?.ToDto();
                            PackageDto package = null;
                            if (!string.IsNullOrEmpty(wc.PackageRef))
                                package = GetPackage(Guid.Parse(wc.PackageRef))?.ToDto();
                            return new BarcodeAndQty
                            {
                                Barcode = new BarcodeDto
                                {
                                    BarcodeText = barcodeText,
                                    Nomenclature = nomenclature,
                                    Characteristic = characteristic,
                                    Package = package
                                },
                                Qty = qty
                            };
                        });
                        result.AddRange(weightBarcodes);
                    }

                    // Barcode lookup by the code group runs for every match, even after weight
                    // codes were added, so both sources can contribute entries with the same
                    // quantity.
                    var barcodes = FindBarcodes(codeGroup.Value)
                        .Select(b => new BarcodeAndQty
                        {
                            Barcode = b.ToDto(),
                            Qty = qty
                        });
                    result.AddRange(barcodes);
                }
            }
            return result;
        }
    }
}
