/// <summary>
/// Pet grade, from the second digit of the pet id (0 D ... 4 S).
/// </summary>
public enum PetType
{
    D,
    C,
    B,
    A,
    S
}
