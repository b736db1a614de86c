/*
 * Caches sprites loaded from Resources under the "Sprites/" folder, keyed by ID. After Start
 * subscribes it to menu state changes, each change estimates the memory the cached textures use.
 * Past a limit, it empties the cache and asks Unity to unload unused assets.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIArtManager : MonoSingleton<UIArtManager>
{
    private string path = "Sprites/";
    
    private Dictionary<string,Sprite> sprites = new Dictionary<string, Sprite>();
    public override bool DontDestroy()
    {
        return true;
    }

    public void Start()
    {
        MenuStateController.OnStateChanged+=OnMenuStateChanged;
    }

    public void OnMenuStateChanged(string newState)
    {
        
        float pixelCount = 0;
        foreach (var sprite in sprites)
        {
            var spritePixels = sprite.Value.texture.width * sprite.Value.texture.height;
            
            pixelCount += spritePixels;
        }
        float oneMiB = (1024.0F * 1024.0F);
        float bytesPixel = 4.0f;
        // The estimate assumes 4 bytes per pixel. One 2048x2048 texture is 4 MiB of pixels, or 16
        // MiB, which stays below 20. Two such sprites reach 32 MiB and trigger the unload. Sprites
        // sharing a texture are counted once each.
        if (((pixelCount / oneMiB) * bytesPixel) >= 20.0f)
        {
            UnloadAll();
        }
    }
    
    public Sprite GetSprite(string spriteID)
    {

        if (sprites.ContainsKey(spriteID))
        {
            return sprites[spriteID];
        }
        var sprite = LoadSprite(spriteID);
        // A null result is not cached, so a missing ID calls Resources.Load again on every
        // request.
        if (sprite!= null)
        {
            sprites.Add(spriteID, sprite);
        }
        
        return sprite;
    }

    private Sprite LoadSprite(string spriteID)
    {

        return Resources.Load<Sprite>(path + spriteID);



    }
    
    public void UnloadAll()
    {
        sprites.Clear();

        Resources.UnloadUnusedAssets();
        Debug.LogError("unload unused assets");
    }
}
