/// <summary>
/// Resource deposit kinds; Trees is zero and the default, Sappling is three.
/// </summary>
public enum ResourceDepositType
{
    Trees, Stone, Iron, Sappling
}
