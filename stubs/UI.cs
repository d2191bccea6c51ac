// Stand-in for Unity's UI package (UnityEngine.UI): the components that the scripts name. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Button : Behaviour { }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}
