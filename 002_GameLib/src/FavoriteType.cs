namespace GameLib
{
    /// <summary>
    /// Tag of a map favourite; the number is the type sent and read by MapNet. The favourites
    /// window shows one tab per member in member order, leaving out Other and Null.
    /// </summary>
    public enum FavoriteType
    {
        Null = 0,       //不在收藏中
        Resourse = 1,   //资源
        Friend = 2,     //朋友
        Hostility = 3,  //敌对
        Other = 4,      //其他
    }
}
