public partial class Enemy : GameObj {


    public float attackRange;
    public float attackPercent;
    public float wakeRange;
    public float sleepRange;
    public float shootAngle;
    public float rewardRatio;
    /// <summary>
    /// Private, so Unity leaves these defaults out of the Inspector.
    /// </summary>
    private int coinCount = 10;
    private float xp = 10;
}
