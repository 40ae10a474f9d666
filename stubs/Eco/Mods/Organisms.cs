// Stand-in of the Eco server's trees (Eco.Mods.Organisms): a tree stands or has fallen; a fallen tree lies as
// trunk pieces beside its stump (or without one); a stump whose trunks are all gone stays as a lone stump.
using Eco.Shared.Math;
using Eco.Shared.Networking;

namespace Eco.Mods.Organisms
{
    public partial class TreeEntity : INetObject
    {
        public TreeEntity(Vector3i position, bool fallen, bool stump, int trunks)
        {
            ID = NetObjectManager.NextId();
            Position = position;
            Fallen = fallen;
            IsStump = stump;
            for (var i = 0; i < trunks; i++) Trunks.Add(new TrunkPiece());
        }

        public int ID { get; }
        public Vector3i Position { get; }
        public bool Fallen { get; }
        /// <summary>A stump of the tree stands in the ground.</summary>
        public bool IsStump { get; }
        /// <summary>The plants the tree belongs to; null once the tree is destroyed.</summary>
        public object PlantPack { get; private set; } = new();
        /// <summary>The trunk pieces lying on the ground.</summary>
        public List<TrunkPiece> Trunks { get; } = new();

        public void Destroy()
        {
            PlantPack = null;
            NetObjectManager.Default.Remove(this);
        }

        public void MarkDirty() { }

        /// <summary>A call from a game client; "DestroyLog" removes that trunk piece once it is collected.</summary>
        public void RPC(string name, params object[] args)
        {
            if (name == "DestroyLog") Trunks.RemoveAll(t => t.ID.Equals(args[0]) && t.IsCollected);
        }

        /// <summary>A fallen tree with neither trunks nor stump left is gone.</summary>
        private void CheckDestroy()
        {
            if (Fallen && !IsStump && Trunks.Count == 0) Destroy();
        }
    }

    public partial class TrunkPiece
    {
        private bool Collected = false; // set by the Clean Server through reflection

        public Guid ID { get; } = Guid.NewGuid();
        public bool IsCollected => Collected;
    }
}
