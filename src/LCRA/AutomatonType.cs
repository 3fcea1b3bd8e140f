/*
 * Selects which of the three simulations LCRASimulator.Run performs on a picture.
 */
namespace LCRA
{
    enum AutomatonType
    {
        LCRA,
        CPLCRA,
        DLCRA
    }
}
