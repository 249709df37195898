/// <summary>
/// Maps the four consultation type codes to French labels. GetLabelFromTypeString parses the code
/// by enum name, so "POSTOP" gives "Suivi", and Enum.Parse throws ArgumentException for an unknown
/// name.
/// </summary>
public static class ConsultationType
{
    [System.Serializable]
    public enum TYPE
    {
        CONSLT,
        POSTOP,
        PREVNT,
        URGNCY
    }

    public static string GetLabelFromType(TYPE type)
    {
        switch (type)
        {
            case TYPE.CONSLT:
                return "Consultation";
            case TYPE.POSTOP:
                return "Suivi";
            case TYPE.PREVNT:
                return "Conseil";
            case TYPE.URGNCY:
                return "Urgence";
            default:
                return "Aucun";
        }
    }

    public static string GetLabelFromTypeString(string type)
    {
        return GetLabelFromType((TYPE) System.Enum.Parse(typeof(TYPE), type));
    }
}
