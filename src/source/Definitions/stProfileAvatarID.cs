namespace Meltazo
{
    public struct stProfileAvatarID
    {
        public uint index;  //Index into the usage profile enumeration queue
        public byte AvatarID;   //Profile Avatar ID
    }
}
