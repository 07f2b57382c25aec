using System.Runtime.Serialization;

// Пространства имён контрактов данных на проводе — те, что ждёт веб-ссылка терминала (BraroLin.CitySoftOnline.*)
[assembly: ContractNamespace("http://schemas.datacontract.org/2004/07/BraroLin.CitySoftOnline.Common", ClrNamespace = "BraroLin.IxbeNiaOnline.Common")]
