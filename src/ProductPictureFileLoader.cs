/*
 * Loads an image file chosen in this dialog into one of the products menu's two picture slots,
 * picked by the mode set earlier with SetPictureType.
 */
using Godot;

public partial class ProductPictureFileLoader : FileDialog
{
    [Export]
    public ProductsMenu productsMenu;
    public enum PictureType {
        newProduct,
        editProduct
    }
    public PictureType loadPictureTo;

    public void SetPictureType(PictureType type){
        loadPictureTo = type;
    }

    public void LoadPicture(string path){
        // Load Texture
        ImageTexture productTexture = ImageTexture.CreateFromImage(Godot.Image.LoadFromFile(path));

        // Add Texture to Image
        TextureRect productImage;
        
        
        // Any mode but editProduct, including the default newProduct, goes to the register
        // picture.
        if (loadPictureTo == PictureType.editProduct)
            productImage = productsMenu.updateProductPicture;
        else productImage = productsMenu.registerProductPicture;

        productImage.Texture = productTexture;
    }
}
