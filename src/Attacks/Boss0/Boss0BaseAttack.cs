namespace Attacks.Boss0
{
    /// <summary>
    /// Base for the demo boss's attacks; Assignment is read once from the boss and cached.
    /// </summary>
    public class Boss0BaseAttack : BaseAttack
    {
        private DemoBossAttackAssignment _assign;

        public DemoBossAttackAssignment Assignment
        {
            get
            {
                if (!_assign)
                {
                    _assign = Player.GetComponent<DemoBossAttackAssignment>();
                }
                return _assign;
            }
        }
    }
}
