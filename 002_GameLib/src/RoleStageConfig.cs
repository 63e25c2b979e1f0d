/*
 * Row that carries a single name string beyond its inherited fields.
 */
namespace GameLib
{
    public class RoleStageConfig : HonorCore.Config.Config
    {
        public readonly string name;
    }
}
