/// <summary>
/// Enums shared by the consultation scripts, imported with "using static".
/// </summary>
public static class CommonEnums
{
}
