/*
 * Groups several particle systems into one effect. Update ticks each system and sets Active when
 * at least one of them is still active, so an empty list leaves Active false. Every draw entry
 * point ends in Draw, which does nothing while DrawNow is false and otherwise calls DrawBlur on
 * each system in the order they were added.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Particles
{
    public class ParticleEffectManager
    {
        protected List<ParticleSystem> ParticleSystems = new List<ParticleSystem>();
        public bool DrawNow { get; set; }

        public bool Active { get; protected set;}

        public ParticleEffectManager()
        {
            Active = true;
            DrawNow = true;
        }

        public void AddParticleSystem(ParticleSystem particle_system)
        {
            ParticleSystems.Add(particle_system);
        }

        public void Update(GameTime game_time)
        {
            // Active is cleared first so it reflects only this frame's systems, with no result
            // carried over from earlier frames.
            Active = false;

            // Every system is updated, even after one is found active, because the loop does not
            // exit early.
            foreach (ParticleSystem p in ParticleSystems)
            {
                p.Update(game_time);

                if (p.Active)
                {
                    Active = true;
                }
            }
        }

        /// <summary>
        /// DrawAdditive and DrawAlpha are virtual so subclasses can replace them. By default both
        /// fall through to the same Draw.
        /// </summary>
        public virtual void DrawAdditive(Effect effect)
        {
            Draw(effect);
        }
        public virtual void DrawAlpha(Effect effect)
        {
            Draw(effect);         
        }

        public void DrawBlur(Effect effect)
        {
            Draw(effect);
        }

        public void Draw(Effect effect)
        {
            // DrawNow gates every draw path, because DrawAdditive, DrawAlpha and DrawBlur all call
            // this method.
            if (!DrawNow)
                return;

            foreach (ParticleSystem p in ParticleSystems)
            {
                p.DrawBlur(effect);
            }
        }

    }
}
