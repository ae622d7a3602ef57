/*
 * Editor-created asset listing items, each with a sprite, HP, score change, separate sprites for
 * late, successful and early results, and a text pivot height.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "ItemCollection", menuName = "Talnetia/ItemCollection", order = 0)]
class ItemCollection : ScriptableObject
{
    [System.Serializable]
    public class Item {
        public Sprite Texture;
        public int HP;
        
        public int ScoreDelta;
        
        public Sprite LateSprite;
        public Sprite SuccSprite;
        public Sprite EarlySprite;
        
        public float TextPivotY;
    }
    
    public Item[] Items;  
}
