// Stand-in for the carrier billing SDK (real-money purchase). It always answers unpaid; only a
// test's own call to AnswerPaidOnce makes the next answer paid. No setting makes it pay.
public static class Billing
{
    public const int PAID = 0;
    public const int UNPAID = 1;

    private static bool msPayNext;

    /// <summary>Makes the next Pay answer PAID (for tests).</summary>
    public static void AnswerPaidOnce()
    {
        msPayNext = true;
    }

    /// <summary>Orders a product; answers PAID or UNPAID.</summary>
    public static int Pay(int productId)
    {
        if (msPayNext)
        {
            msPayNext = false;
            return PAID;
        }
        return UNPAID;
    }
}
