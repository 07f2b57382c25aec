using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CitySoftOnlineServer.Tests")]
