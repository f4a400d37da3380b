/// <summary>
/// Anything that shots and explosions can damage.
/// </summary>
public interface IDamageable
{
    void TakeDamage(int nDamage);
}
