/*
 * A shop purchase: transaction, price, currency, sku and token, all text.
 */
namespace Geotropolis
{
    public class Order
    {
        public string transactionId;
        public string price;
        public string currency;
        public string sku;
        public string token;
    }
}
