// Stand-in for HonorFore's PostDrawCard (HonorFore.Graphics): the game's post-processing step after
// the cameras have drawn; nothing is drawn here.
namespace HonorFore.Graphics
{
    public partial class PostDrawCard
    {
    }
}
