using System.Runtime.CompilerServices;

// Замена rapi2 (stubs/ActiveSync) реализует внутренние COM-интерфейсы библиотеки.
[assembly: InternalsVisibleTo("ActiveSyncStub")]
