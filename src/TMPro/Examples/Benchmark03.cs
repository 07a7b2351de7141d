/*
 * Creates NumberOfNPC text objects at the world origin when the scene starts. Each one shows a
 * single yellow "@" glyph at font size 96. SpawnType 0 builds them with TextMeshPro components,
 * and any other value uses legacy TextMesh components drawn with TheFont. Awake does nothing.
 */
using TMPro;
using UnityEngine;


namespace TMPro.Examples
{
    //http://forum.unity3d.com/threads/complex-text-rendering-benchmark.303382/

    public class Benchmark03 : MonoBehaviour
    {
        /// <summary>
        /// 0 selects the TextMeshPro branch; every other value, negative ones included, selects the
        /// TextMesh branch.
        /// </summary>
        public int SpawnType;

        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        {

        }


        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshPro = go.AddComponent<TextMeshPro>();
                    textMeshPro.alignment = TextAlignmentOptions.Center;
                    textMeshPro.fontSize = 96;
                    textMeshPro.text = "@";
                    textMeshPro.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMesh = go.AddComponent<TextMesh>();
                    // The renderer's material comes from TheFont, so TheFont must be assigned
                    // whenever SpawnType is nonzero.
                    textMesh.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMesh.font = TheFont;
                    textMesh.anchor = TextAnchor.MiddleCenter;
                    textMesh.fontSize = 96;
                    textMesh.color = new Color32(255, 255, 0, 255);
                    textMesh.text = "@";
                }
            }
        }
    }
}
