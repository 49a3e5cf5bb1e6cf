/*
 * A list of video tree nodes that adds nothing to List.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Business.MireVideo
{
    public class MireVideoList : List<MireVideoElement>
    {

    }
}
