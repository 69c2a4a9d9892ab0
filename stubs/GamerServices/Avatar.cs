// Stand-in for the Xbox LIVE avatars (XNA's Microsoft.Xna.Framework.GamerServices), which no
// package serves. There is no avatar renderer here: a description comes at once, the renderer is
// ready and draws nothing, and an animation holds its preset with identity bone transforms.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male,
    }

    public enum AvatarRendererState
    {
        Loading,
        Ready,
        Unavailable,
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        MaleConfused,
        FemaleConfused,
        MaleSurprised,
        FemaleLaugh,
        Clap,
        Celebrate,
    }

    public struct AvatarExpression
    {
    }

    public class AvatarDescription
    {
        public AvatarBodyType BodyType { get; private set; }

        /// <summary>
        /// Completes at once: the callback runs before this returns.
        /// </summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            Task<AvatarDescription> result = Task.FromResult(new AvatarDescription { BodyType = AvatarBodyType.Male });
            if (callback != null)
                callback(result);
            return result;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result)
        {
            return ((Task<AvatarDescription>)result).Result;
        }
    }

    public class AvatarRenderer : IDisposable
    {
        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public AvatarRendererState State
        {
            get { return AvatarRendererState.Ready; }
        }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        /// <summary>
        /// Nothing is drawn, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AvatarAnimation
    {
        const int BoneCount = 71;

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Preset = preset;
            Matrix[] bones = new Matrix[BoneCount];
            for (int i = 0; i < bones.Length; i++)
                bones[i] = Matrix.Identity;
            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
        }

        internal AvatarAnimationPreset Preset { get; private set; }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
        }
    }
}
