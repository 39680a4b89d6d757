/*
 * Selects what Demodulator does with the channel; DECODE_NONE disables it.
 */
namespace SeeDeR
{
    public enum EnumDecodeMode
    {
        DECODE_NONE,
        DECODE_WFM,
        DECODE_NFM,
        DECODE_AX25,
        DECODE_POCSAG
    }
}
