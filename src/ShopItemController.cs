/*
 * Shows one shop card's product image, amount, type and price, and on button press asks the
 * referenced ShopController to purchase its product.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopItemController : MonoBehaviour {
    public Image image;
    public Text amount;
    public Text type;
    public Text price;

    public UM_InAppProduct product;
    public Button purchaseButton;

    public GameObject shoppingCartController;

    public void init()
    {
        purchaseButton.onClick.AddListener(() =>
        {
            shoppingCartController.GetComponent<ShopController>().purchase(product);
        });
    }
}
