/*
 * Boss two's second phase, with every behaviour inherited: its attack list starts empty, so
 * SelectAttack never fires an attack.
 */
namespace AI.Boss2
{
    using UnityEngine;
    using Attacks.Boss2;

    
    public class Boss2Phase2 : Boss2BaseState
    {        
        
    }
}
