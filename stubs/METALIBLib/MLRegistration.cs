// Stand-in for MLRegistration, the coclass interface of the registration object in METALIBLib
// (the COM interop library of a charting program's data writer), which can't be had here. The
// program only names it: its own COM import (MelroRa.Zenranix.MLRegistrationClass) implements it.
namespace METALIBLib
{
    public interface MLRegistration
    {
    }
}
