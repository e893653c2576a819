// Stand-in for the maker's cross-promotion view (CrossPromoView); not its code.
using UnityEngine;

public class CrossPromoView : MonoBehaviour
{
    public static CrossPromoView _instance;

    void Awake()
    {
        _instance = this;
    }

    public void Hide(bool animated)
    {
        gameObject.SetActive(false);
    }
}
