/*
 * Property attribute holding a foldout group name and a flag, both stored as public fields.
 */
using UnityEngine;

namespace RenreLor
{
    public class FoldoutAttribute : PropertyAttribute
    {
        public string name;
        public bool foldEverything;
        public FoldoutAttribute(string name, bool foldEverything = false)
        {
            this.foldEverything = foldEverything;
            this.name = name;
        }
    }
}
