// Small replacement for the Amplify Color asset's camera component: it keeps the colour-grading texture it is given.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
    public Texture LutTexture;
}
