using Microsoft.Xna.Framework;

namespace Audio3D
{
    /// <summary>
    /// Interface representing any object that can emit audio.
    /// </summary>
    /// <remarks>
    /// Because <see cref="IAudioEmitter" /> is an interface, your game
    /// can create instances of this interface with custom behavior. It
    /// also means that the game cannot make any assumptions on the type of
    /// objects implementing the class, such as assuming if they are subclasses
    /// of the <see cref="GameObject" /> class. Please avoid making assumptions
    /// about the classes that implement <see cref="IAudioEmitter" />.
    /// </remarks>
    public interface IAudioEmitter
    {
        /// <summary>
        /// Retrieves the current position of the emitter.
        /// </summary>
        /// <value>The current position of the emitter.</value>
        Vector3 Position { get; }

        /// <summary>
        /// Retrieves the direction the emitter is facing.
        /// </summary>
        /// <value>The direction the emitter is facing.</value>
        Vector3 Forward { get; }

        /// <summary>
        /// Retrieves the up vector of this emitter.
        /// </summary>
        /// <value>The up vector of this emitter.</value>
        Vector3 Up { get; }

        /// <summary>
        /// Retrieves the current velocity of the emitter.
        /// </summary>
        /// <value>The current velocity of the emitter.</value>
        Vector3 Velocity { get; }
    }
}
