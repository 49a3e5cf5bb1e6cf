/*
 * A Button subtype that adds nothing; MenuBarContext tells it apart by its type alone.
 */
namespace Valvatro.Api.Common
{
    public class FavouriteSceneButton : Button
    {

    }
}
