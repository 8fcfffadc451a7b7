/*
 * Popup that lists products matching typed text as result rows, each wired to the shop manager;
 * opening and cancelling both empty the input and the list.
 */
using Godot;

public partial class SearchProductSellWindow : Window
{
    [Export]
    private ShopManager shopManager;
    public PackedScene searchProductResult = GD.Load<PackedScene>("res://Prefabs/Search/SearchProductSell.tscn");
    [Export]
    private LineEdit searchInput;
    [Export]
    private Node searchProductList;

    public void StartSearch(){
        Visible = true;
        searchInput.Text = "";
        ClearSearch();
    }

    public void ClearSearch(){
        // QueueFree frees children at the end of the frame, so they are still present right after
        // this loop.
        foreach (Node child in searchProductList.GetChildren())
            child.QueueFree();
    }
    public void CancelSearch()
    {
        Visible = false;
        searchInput.Text = "";
        ClearSearch();
    }

    public void SearchProduct(string inputText)
    {
        string[][] productList = GlobalManager.SearchProducts(inputText);
        ClearSearch();
        // Empty input clears the list and adds nothing; otherwise each result row is built from
        // fields 0, 1, 3 and 5 of one product array.
        if (inputText != string.Empty){
            foreach (var product in productList)
            {
                GD.Print($"Producto encontrado: ID = {product[0]}, Nombre = {product[1]}");

                var finalProduct = (SearchProductSell)searchProductResult.Instantiate();
                searchProductList.AddChild(finalProduct);
                
                
                finalProduct.GetData(product[0], product[1], product[3], product[5]);
                finalProduct.shopManager = shopManager;
            }
        }
    }
}
