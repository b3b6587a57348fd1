/*
 * Filter keys; BuildFilterString writes each member's name verbatim before "=".
 */
namespace SecuComp
{
    public enum ESecuCompFilterType
    {
        S_SN,
        S_CN,
        S_OU,
        S_O,
        S_C,
        I_CN,
        I_OU,
        I_O,
        I_C,
        UID,
        CN,
        OU
    }
}
