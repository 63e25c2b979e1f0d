namespace GameLib
{
    /// <summary>
    /// How damaged a city's towers look on the map.
    /// </summary>
    public enum CityTowerDamageState
    {
        Normal,     //完好
        Damage,     //受损
        Risk,       //危险
    }
}
