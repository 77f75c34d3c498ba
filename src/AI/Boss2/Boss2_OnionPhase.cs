/*
 * A boss-two state with no changes, so it uses Boss2BaseState's behaviour and its attack list
 * stays empty.
 */
using Attacks.Boss1;

namespace AI.Boss2
{
    using Configuration;
    using UnityEngine;    

    public class Boss2_OnionPhase : Boss2BaseState
    {
        
    }
}
