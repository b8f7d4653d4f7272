/*
 * Base for store entries: MakePurchase hands the product id to Store, subclasses override
 * PerformPurchase to grant the item, and Preview raises the static event before the OnPreview
 * hook.
 */
using UnityEngine;
using UnityEngine.UI;
using dranevel.UI;
using System;



public class Purchasable : UIBase
{
    public float _price;
    public string _productId;

    public static event Action<Purchasable> previewPurchasable;

    public void MakePurchase()
    {
        Store.Instance.PurchaseProduct(_productId);
    }

    public virtual void PerformPurchase() { }

    public void Preview()
    {
        if (previewPurchasable != null)
        {
            previewPurchasable(this);
        }

        OnPreview();
    }


    protected virtual void OnPreview()
    {

    }
}
