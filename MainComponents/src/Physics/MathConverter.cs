/*
 * Copies values between BEPUutilities and XNA math types field by field, through three static
 * Convert overloads chosen by parameter type. A vector and a 4x4 matrix go from BEPU to XNA with
 * every component kept, while an XNA 4x4 matrix goes to a BEPU 3x3 with only its upper-left block.
 */
using System;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using BepuMatrix = BEPUutilities.Matrix;
using XnaMatrix = Microsoft.Xna.Framework.Matrix;

// The BepuPhysics DLL uses its own math classes (Vecotr3, Matrix, etc). This converts between
// those and the corresponding MonoGame classes
namespace MainComponents.Physics
{
    class MathConverter
    {
        public static Vector3 Convert(BEPUutilities.Vector3 bepuVector)
        {
            // Left unset on purpose; all three fields are assigned before return, which meets C#
            // definite assignment.
            Vector3 result;
            result.X = bepuVector.X;
            result.Y = bepuVector.Y;
            result.Z = bepuVector.Z;
            return result;
        }

        public static XnaMatrix Convert(BepuMatrix bepu_matrix)
        {
            var matrix = new XnaMatrix();
            matrix.M11 = bepu_matrix.M11;
            matrix.M12 = bepu_matrix.M12;
            matrix.M13 = bepu_matrix.M13;
            matrix.M14 = bepu_matrix.M14;

            matrix.M21 = bepu_matrix.M21;
            matrix.M22 = bepu_matrix.M22;
            matrix.M23 = bepu_matrix.M23;
            matrix.M24 = bepu_matrix.M24;

            matrix.M31 = bepu_matrix.M31;
            matrix.M32 = bepu_matrix.M32;
            matrix.M33 = bepu_matrix.M33;
            matrix.M34 = bepu_matrix.M34;

            matrix.M41 = bepu_matrix.M41;
            matrix.M42 = bepu_matrix.M42;
            matrix.M43 = bepu_matrix.M43;
            matrix.M44 = bepu_matrix.M44;
            return matrix;
        }

        /// <summary>
        /// Row 4 and column 4 are dropped, so translation is lost; e.g. an XNA translation matrix
        /// with M41 = 5 yields the 3x3 identity.
        /// </summary>
        public static BEPUutilities.Matrix3x3 Convert(XnaMatrix xna_matrix)
        {
            var matrix = new BEPUutilities.Matrix3x3();
            matrix.M11 = xna_matrix.M11;
            matrix.M12 = xna_matrix.M12;
            matrix.M13 = xna_matrix.M13;

            matrix.M21 = xna_matrix.M21;
            matrix.M22 = xna_matrix.M22;
            matrix.M23 = xna_matrix.M23;

            matrix.M31 = xna_matrix.M31;
            matrix.M32 = xna_matrix.M32;
            matrix.M33 = xna_matrix.M33;

            return matrix;
        }
    }
}
