/*
 * An empty class that holds no state or behaviour.
 */
namespace Assets.Scripts.UI
{
    public class Scene
    {

    }
}
