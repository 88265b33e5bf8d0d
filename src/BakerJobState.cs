/// <summary>
/// Baker job states; Idle is zero, the value of an unassigned field.
/// </summary>
public enum BakerJobState
{
    Idle, GetFlour, PutFlour, PrepareBread, Deliver
}
