/*
 * Singleton whose Pay method takes a product id and does nothing.
 */
using UnityEngine;

public class PayManager : MagicSingleton<PayManager>
{

    protected PayManager()
    {

    }

    public void Pay(string productId)
    {
    }
}
