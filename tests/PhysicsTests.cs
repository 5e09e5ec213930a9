using System;
using System.Collections.Generic;
using BEPUphysics.Entities.Prefabs;
using GameBackground;
using MainComponents;
using MainComponents.Graphic3D;
using MainComponents.Physics;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    public class PhysicsTests
    {
        private static readonly float S = Settings.WorldScale;

        /// <summary>
        /// One visible ground tile at cell (0, -1, 0), so its top is at y = -S/2.
        /// </summary>
        private class OneTileGround : GroundManager
        {
            public OneTileGround()
                : base(1, 1)
            {
                var tile = new CubeTower(new Vector3(0, -1, 0) * S, Color.White, Vector3.One * S);
                tile.IsVisible = true;
                Cubes = new[] { new CubeBackground[] { tile } };
            }
        }

        private static void Run(PhysicalSpace space, int frames)
        {
            var time = new MyGameTime();
            time.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16)));
            for (int i = 0; i < frames; i++)
                space.Update(time);
        }

        [Fact]
        public void BoxAboveGroundFallsAndRestsOnIt()
        {
            TestGame.Run(_ =>
            {
                var space = new PhysicalSpace();
                space.CreateGround(new OneTileGround());
                // A body with mass and no mover is moved by physics alone.
                var box = new CubeTower(new Vector3(0, 2, 0) * S, Color.Red, new Vector3(0.5f) * S);
                box.PhysicsBox = new Box(new BEPUutilities.Vector3(0, 2 * S, 0), S / 2, S / 2, S / 2, 1);
                box.PhysicsMover = null;
                space.AddObjects(new List<BaseObject3D> { box });

                Run(space, 180);

                Assert.Equal(-S / 4, box.PhysicsBox.Position.Y, S / 100);
                Assert.Equal(0, box.PhysicsBox.Position.X, S / 100);
                Assert.Equal(0, box.PhysicsBox.LinearVelocity.Length(), S / 100);
            });
        }

        [Fact]
        public void MoverBringsBodyToTarget()
        {
            TestGame.Run(_ =>
            {
                var space = new PhysicalSpace();
                var cube = new CubeTower(Vector3.Zero, Color.White, Vector3.One * S);
                space.AddObjects(new List<BaseObject3D> { cube });

                // The Position setter gives the object's EntityMover its new target.
                cube.Position = new Vector3(3, 1, 2) * S;
                Run(space, 1);

                BEPUutilities.Vector3 p = cube.PhysicsBox.Position;
                Assert.Equal(3 * S, p.X, 1f);
                Assert.Equal(1 * S, p.Y, 1f);
                Assert.Equal(2 * S, p.Z, 1f);
            });
        }
    }
}
