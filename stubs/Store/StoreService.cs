// Stand-in for the in-app purchasing service: it answers on a later frame, unpaid unless a test's own call says otherwise.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Store
{
    public static class StoreService
    {
        // Set only by a test: the next answer (purchase or restore) is paid. The answer clears it.
        public static bool nextAnswerPaid;
        // Set only by a test: what the account owns, returned by a paid restore.
        public static List<string> ownedProducts = new List<string>();

        public static IEnumerator Purchase(string productId, Action<string, bool> onAnswer)
        {
            yield return null;
            bool isPaid = nextAnswerPaid;
            nextAnswerPaid = false;
            onAnswer(productId, isPaid);
        }

        public static IEnumerator Restore(Action<List<string>> onAnswer)
        {
            yield return null;
            List<string> products = new List<string>();
            if (nextAnswerPaid)
            {
                products.AddRange(ownedProducts);
            }
            nextAnswerPaid = false;
            onAnswer(products);
        }
    }
}
