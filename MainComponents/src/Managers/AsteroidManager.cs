/*
 * Holds the active asteroids and exposes their count and read-only access by index. Each Add
 * method builds one asteroid type and initializes its geometry right away. Update walks the list
 * backward, so RemoveAt does not skip entries. Dead asteroids are removed in that pass instead of
 * being updated, and Draw renders the rest in list order.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MainComponents;
using MainComponents.GameObjects;

namespace Managers;

class AsteroidManager
{
    private List<AsteroidBase> Asteroids;

    public int Count
    {
        get
        {
            return this.Asteroids.Count;
        }
    }

    public AsteroidBase this[int i]
    {
        get
        {
            return this.Asteroids[i];
        }
    }

    public AsteroidManager()
    {
        this.Asteroids = new List<AsteroidBase>();
    }

    public void AddAsteroidFire(Cell target_cell, int world_elapsed_time, int latency, int damage)
    {
        this.Asteroids.Add(new AsteroidFire(target_cell, world_elapsed_time, latency, damage));
        this.Asteroids.Last().InitializeGeometry();
    }

    public void AddAsteroidIce(Cell target_cell, int world_elapsed_time, int latency, int damage)
    {
        this.Asteroids.Add(new AsteroidIce(target_cell, world_elapsed_time, latency, damage));
        this.Asteroids.Last().InitializeGeometry();
    }

    public void AddAsteroidToxic(Cell target_cell, int world_elapsed_time, int latency, int damage)
    {
        this.Asteroids.Add(new AsteroidToxic(target_cell, world_elapsed_time, latency, damage));
        this.Asteroids.Last().InitializeGeometry();
    }

    public void Update(MainComponents.MyGameTime game_time)
    {
        // Walking from the end means removing index i never shifts the entries still to be
        // visited.
        for (int i = this.Asteroids.Count - 1; i > -1; i--)
        {
            if (this.Asteroids[i].IsDead())
            {
                this.Asteroids.RemoveAt(i);
            }
            else
            {
                this.Asteroids[i].Update(game_time);
            }
        }
    }

    public void Draw(Effect effect)
    {
        foreach (AsteroidBase ab in this.Asteroids)
        {
            ab.Draw(effect);
        }
    }
}
