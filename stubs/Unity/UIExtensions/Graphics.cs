// Stand-in for Unity UI Extensions' UICircle (a circle graphic) and Gradient2 (a gradient mesh effect): they hold
// the colour and gradient the code sets; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public class UICircle : MaskableGraphic { }

    public class Gradient2 : EventSystems.UIBehaviour
    {
        public Gradient EffectGradient { get; set; } = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) } };
    }
}
