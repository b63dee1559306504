public enum VegetoidState
{
    Free,
    InHand,
    Thrown
}
