namespace GameLib
{
    /// <summary>
    /// What a map tap picks first when a city and a marching army overlap.
    /// </summary>
    public enum EFirstHorseClick
    {
        Horse,  //部队优先
        City,   //城池优先
    }
}
