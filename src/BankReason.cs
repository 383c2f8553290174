/// <summary>
/// What a purchase is charged in, by reason. Lucky draws are paid in diamonds (material 10007).
/// </summary>
public enum BankReason
{
    LuckyDraw = 10007
}
