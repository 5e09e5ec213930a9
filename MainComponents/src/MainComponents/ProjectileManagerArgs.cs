namespace MainComponents
{
    using System;

    /// <summary>
    /// Argument passed to an event when creating or destroying an element of a projectile list.
    /// </summary>
    public class ProjectileManagerArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectileManagerArgs"/> class.
        /// </summary>
        /// <param name="projectile">A projectile that checks change in the projectile list.</param>
        public ProjectileManagerArgs(ProjectileBase projectile)
        {
            // The args carry the same object reference the manager holds, so handlers see the
            // pooled instance, which is reused after destruction.
            this.Projectile = projectile;
        }

        /// <summary>
        /// Gets the projectile.
        /// </summary>
        public ProjectileBase Projectile { get; protected set; }
    }
}
