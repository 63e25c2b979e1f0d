// Stand-in for HonorFore's GUIStackComponent (HonorFore.GUI): one node (a stage, by name) of the
// game's GUI stack.
namespace HonorFore.GUI
{
    public partial class GUIStackComponent
    {
        public GUIStackComponent(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
