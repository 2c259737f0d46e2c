/// <summary>
/// Empty class with no members or base type.
/// </summary>
public class PropWithCostBehaviour
{
}
