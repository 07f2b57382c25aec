using System.Runtime.Serialization;

// Пространства имён контрактов данных на проводе — те, что ждёт веб-ссылка терминала (BraroLin.CitySoftOnline.*)
[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Dtos", ClrNamespace = "BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Dtos")]
[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Mobile.MobileServiceLibrary.Results", ClrNamespace = "BraroLin.IxbeNiaOnline.Mobile.MobileServiceLibrary.Results")]
