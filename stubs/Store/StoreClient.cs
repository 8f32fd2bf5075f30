// Stand-in for the app store's in-app purchases: knows no prices and answers every purchase unpaid.
using System;

namespace Store
{
    public static class StoreClient
    {
        // Only tests set it (InternalsVisibleTo): then purchases are answered paid.
        internal static bool AnswersPaid;

        public static string GetLocalizedPriceString(string productId) => null;

        public static void Purchase(string productId, Action<string> onPaid, Action<string> onFailed)
        {
            Console.WriteLine("[Store] purchase " + productId + (AnswersPaid ? ": paid" : ": unpaid"));
            if (AnswersPaid)
                onPaid?.Invoke(productId);
            else
                onFailed?.Invoke("unpaid");
        }
    }
}
