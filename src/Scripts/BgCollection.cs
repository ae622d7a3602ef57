/*
 * Editor-created asset listing backgrounds, each pairing a texture and a hit chance with
 * background music and the volume it plays at.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "BgCollection", menuName = "Talnetia/BgCollection", order = 0)]
class BgCollection : ScriptableObject
{
    [System.Serializable]
    public class Bgs {
        public Texture Tex;
        public float HitChance;
        public AudioClip Bgm;
        public float Volume = 1f;
    }
    
    public Bgs[] Backgrounds;  
}
