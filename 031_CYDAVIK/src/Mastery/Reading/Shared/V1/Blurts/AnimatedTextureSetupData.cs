/*
 * Inputs for the animated texture controller: a list of meshes, each described by three child
 * paths relative to the controller's root Transform, which Setup resolves to a MeshRenderer, a
 * frame-driving object and a grid-layout object.
 */
namespace CYDAVIK.Mastery.Reading.Shared.V1.Blurts
{
    public class AnimatedTextureSetupData
    {
        public AnimatedTextureMeshData[] MeshDatas { get; private set; }


        public AnimatedTextureSetupData(AnimatedTextureMeshData[] meshDatas)
        {
            MeshDatas = meshDatas;
        }
    }

    public class AnimatedTextureMeshData
    {
        #region Fields and Properties

        public string MeshPath { get; private set; }
        public string ChangePath { get; private set; }
        public string LayoutPath { get; private set; }

        #endregion

        public AnimatedTextureMeshData(string meshPath, string changePath, string layoutPath)
        {
            MeshPath = meshPath;
            ChangePath = changePath;
            LayoutPath = layoutPath;
        }
    }
}
