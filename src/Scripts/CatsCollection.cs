/*
 * Editor-created asset listing cat records, each holding an integer Accessor and a float Rhythm
 * value set in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "CatsCollection", menuName = "Talnetia/CatsCollection", order = 0)]
class CatsCollection : ScriptableObject
{
    [System.Serializable]
    public class CatRecord {
        public int Accessor;
        public float Rhythm;
    }
    
    public CatRecord[] Cats;  
}
