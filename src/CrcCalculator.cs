/// <summary>
/// Computes checksums over a byte array: 8- and 16-bit additive sums with optional end-around carry
/// and complement, a byte-wise XOR, and bitwise CRCs of width 4, 5, 6, 7, 8, 16 or 32.
/// ComputeChecksum reads the selected type and CRC parameters from a ContentCheckL3 object and
/// dispatches to one of the routines. The CRC routines run a shift-and-XOR loop per bit with no
/// lookup table, and call ReflectBits to mirror the polynomial, input bytes or final register when
/// reflection is requested. The class holds no state, so every call is independent.
/// </summary>
internal static class CrcCalculator
{
   /// <summary>
   /// Bit counts ReflectBits can mirror; each member's numeric value equals the width it names.
   /// </summary>
   public enum ReflectWidth
   {
      REF_4BIT = 4,
      REF_5BIT = 5,
      REF_6BIT = 6,
      REF_7BIT = 7,
      REF_8BIT = 8,
      REF_16BIT = 16,
      REF_32BIT = 32
   }

   /// <summary>
   /// Adds every byte into a 32-bit accumulator and returns the low 8 bits. If onesComplement is
   /// set it wins over twosComplement; with neither, the plain truncated sum is returned. An empty
   /// array yields 0, or 0xFF with onesComplement.
   /// </summary>
   public static byte ComputeSum8 (byte[] data, bool cycleCarry = false, bool onesComplement = false, bool twosComplement = false)
   {
      uint sum = 0u;
      for (int index = 0; index < data.Length; index++)
      {
         byte value = data[index];
         sum += value;

         // End-around carry: bits above the low byte are folded back in. For a running sum 0xFF
         // plus 0x02 = 0x101, the fold gives 0x01 + 0x01 = 0x02; the loop repeats until the value
         // fits in 8 bits.
         if (cycleCarry)
         {
            while (sum > 255u)
               sum = (byte)sum + (sum >> 8);
         }
      }

      if (onesComplement)
         return (byte)~sum;

      // Two's complement is ~sum + 1, truncated; for a sum of 0x03 that gives 0xFD.
      if (twosComplement)
         return (byte)(~sum + 1u);

      return (byte)sum;
   }

   /// <summary>
   /// Same scheme at 16 bits. Without combine16 each byte is added on its own; with it the data is
   /// read as big-endian 16-bit words.
   /// </summary>
   public static ushort ComputeSum16 (byte[] data, bool combine16 = false, bool cycleCarry = false, bool onesComplement = false, bool twosComplement = false)
   {
      uint sum = 0u;

      if (combine16)
      {
         for (int index = 0; index < data.Length; index += 2)
         {
            // An odd trailing byte becomes the high byte of a word whose low byte is zero: for
            // {0x12, 0x34, 0x56} the words are 0x1234 and 0x5600, summing to 0x6834.
            if (index + 1 != data.Length)
               sum += (uint)data[index] << 8 | data[index + 1];
            else
               sum += (uint)data[index] << 8 | 0u;

            // Folds the carry at 16 bits, e.g. 0xFFFF + 0x0002 = 0x10001 becomes 0x0001 + 0x0001 =
            // 0x0002.
            if (cycleCarry)
            {
               while (sum > 65535u)
                  sum = (ushort)sum + (sum >> 16);
            }
         }
      }
      else
      {
         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            sum += value;

            if (cycleCarry)
            {
               while (sum > 65535u)
                  sum = (ushort)sum + (sum >> 16);
            }
         }
      }

      if (onesComplement)
         return (ushort)~sum;

      if (twosComplement)
         return (ushort)(~sum + 1u);

      return (ushort)sum;
   }

   /// <summary>
   /// XORs all bytes together; an empty array gives 0, and a byte value that appears an even number
   /// of times cancels out.
   /// </summary>
   public static byte ComputeXorChecksum (byte[] data)
   {
      byte result = 0;
      for (int index = 0; index < data.Length; index++)
      {
         byte value = data[index];
         result ^= value;
      }

      return result;
   }

   /// <summary>
   /// Mirrors the low width bits of value. The five swap steps reverse all 32 bits (halves, bytes,
   /// nibbles, bit pairs, single bits), so the original low bits end up at the top, and shifting
   /// right by 32 minus width brings them back down. Example: 0x01 with REF_8BIT becomes 0x80000000
   /// after the swaps and 0x80 after the shift. A width outside the enum returns 0.
   /// </summary>
   private static uint ReflectBits (uint value, ReflectWidth width)
   {
      value = ((value & 0xffff0000u) >> 16) | ((value & 0xffffu) << 16);
      value = ((value & 0xff00ff00u) >> 8) | ((value & 0x00ff00ffu) << 8);
      value = ((value & 0xf0f0f0f0u) >> 4) | ((value & 0x0f0f0f0fu) << 4);
      value = ((value & 0xcccccccc) >> 2) | ((value & 0x33333333) << 2);
      value = ((value & 0xaaaaaaaa) >> 1) | ((value & 0x55555555) << 1);

      switch (width)
      {
         case ReflectWidth.REF_4BIT:
            return (value >> 28) & 15u;

         case ReflectWidth.REF_5BIT:
            return (value >> 27) & 31u;

         case ReflectWidth.REF_6BIT:
            return (value >> 26) & 127u;

         case ReflectWidth.REF_7BIT:
            return (value >> 25) & 127u;

         case ReflectWidth.REF_8BIT:
            return (value >> 24) & 255u;

         case ReflectWidth.REF_16BIT:
            return (value >> 16) & 65535u;

         case ReflectWidth.REF_32BIT:
            return value;
      }

      return 0u;
   }

   /// <summary>
   /// CRC with a 4-bit register held inside a byte. The reflected branch mirrors the polynomial and
   /// shifts right, testing bit 0. The other branch moves init and poly into the top nibble so the
   /// loop can test bit 7, then shifts the result back down before applying xorOut.
   /// </summary>
   private static byte ComputeCrc4 (byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
   {
      if (refIn)
      {
         poly = (byte)ReflectBits(poly, ReflectWidth.REF_4BIT);
         byte crc = init;

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 1) != 0)
                  crc = (byte)((crc >> 1) ^ poly);
               else
                  crc >>= 1;
            }
         }

         return (byte)(crc ^ xorOut);
      }

      {
         // Example: init 0x3 becomes 0x30 and poly 0x3 becomes 0x30, leaving the low nibble free
         // so whole input bytes can be XORed into the register.
         byte crc = (byte)(init << 4);
         poly <<= 4;

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 128) != 0)
                  crc = (byte)((crc << 1) ^ poly);
               else
                  crc <<= 1;
            }
         }

         return (byte)((crc >> 4) ^ xorOut);
      }
   }

   /// <summary>
   /// Same structure as ComputeCrc4 for a 5-bit register: the reflected branch mirrors the
   /// polynomial and shifts right, and the other aligns init and poly to the top five bits with a
   /// shift of 3 and shifts the result back by 3.
   /// </summary>
   private static byte ComputeCrc5 (byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
   {
      if (refIn)
      {
         byte crc = init;
         poly = (byte)ReflectBits(poly, ReflectWidth.REF_5BIT);

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 1) != 0)
                  crc = (byte)((crc >> 1) ^ poly);
               else
                  crc >>= 1;
            }
         }

         return (byte)(crc ^ xorOut);
      }

      {
         byte crc = (byte)(init << 3);
         poly <<= 3;

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 128) != 0)
                  crc = (byte)((crc << 1) ^ poly);
               else
                  crc <<= 1;
            }
         }

         return (byte)((crc >> 3) ^ xorOut);
      }
   }

   /// <summary>
   /// Same structure as ComputeCrc4 for a 6-bit register, aligned with a shift of 2 in the
   /// non-reflected branch.
   /// </summary>
   private static byte ComputeCrc6 (byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
   {
      if (refIn)
      {
         byte crc = init;
         poly = (byte)ReflectBits(poly, ReflectWidth.REF_6BIT);

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 1) != 0)
                  crc = (byte)((crc >> 1) ^ poly);
               else
                  crc >>= 1;
            }
         }

         return (byte)(crc ^ xorOut);
      }

      {
         byte crc = (byte)(init << 2);
         poly <<= 2;

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 128) != 0)
                  crc = (byte)((crc << 1) ^ poly);
               else
                  crc <<= 1;
            }
         }

         return (byte)((crc >> 2) ^ xorOut);
      }
   }

   /// <summary>
   /// Same structure as ComputeCrc4 for a 7-bit register, aligned with a shift of 1 in the
   /// non-reflected branch.
   /// </summary>
   private static byte ComputeCrc7 (byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
   {
      if (refIn)
      {
         byte crc = init;
         poly = (byte)ReflectBits(poly, ReflectWidth.REF_7BIT);

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 1) != 0)
                  crc = (byte)((crc >> 1) ^ poly);
               else
                  crc >>= 1;
            }
         }

         return (byte)(crc ^ xorOut);
      }

      {
         // A shift of 1 places the 7-bit register in bits 7 to 1, so bit 7 is its top bit.
         byte crc = (byte)(init << 1);
         poly <<= 1;

         for (int index = 0; index < data.Length; index++)
         {
            byte value = data[index];
            crc ^= value;

            for (int bit = 0; bit < 8; bit++)
            {
               if ((crc & 128) != 0)
                  crc = (byte)((crc << 1) ^ poly);
               else
                  crc <<= 1;
            }
         }

         return (byte)((crc >> 1) ^ xorOut);
      }
   }

   /// <summary>
   /// Full-width 8-bit CRC that always shifts left with poly as given. Reflected input is handled
   /// by mirroring each data byte before it enters the register, and reflected output by mirroring
   /// the final register, instead of by a right-shifting loop.
   /// </summary>
   private static byte ComputeCrc8 (byte[] data, byte poly, byte init, byte xorOut, bool refIn, bool refOut)
   {
      byte crc = init;

      for (int index = 0; index < data.Length; index++)
      {
         byte value = data[index];

         if (refIn)
            crc ^= (byte)ReflectBits(value, ReflectWidth.REF_8BIT);
         else
            crc ^= value;

         // Eight steps per byte: when the top bit is set, shifting it out and XORing poly performs
         // one step of polynomial division; the byte cast drops the bit shifted out.
         for (int bit = 0; bit < 8; bit++)
         {
            if ((crc & 128) != 0)
               crc = (byte)((crc << 1) ^ poly);
            else
               crc <<= 1;
         }
      }

      // Reflection happens before xorOut, so xorOut is applied to the mirrored value.
      if (refOut)
         crc = (byte)ReflectBits(crc, ReflectWidth.REF_8BIT);

      crc ^= xorOut;
      return crc;
   }

   /// <summary>
   /// 16-bit form of ComputeCrc8: each byte, mirrored if refIn is set, is XORed into the high byte
   /// of the register, and bit 15 is tested.
   /// </summary>
   private static ushort ComputeCrc16 (byte[] data, ushort poly, ushort init, ushort xorOut, bool refIn, bool refOut)
   {
      ushort crc = init;

      for (int index = 0; index < data.Length; index++)
      {
         byte value = data[index];

         if (refIn)
            crc ^= (ushort)(ReflectBits(value, ReflectWidth.REF_8BIT) << 8);
         else
            crc = (ushort)(crc ^ (value << 8));

         for (int bit = 0; bit < 8; bit++)
         {
            if ((crc & 32768) != 0)
               crc = (ushort)((crc << 1) ^ poly);
            else
               crc <<= 1;
         }
      }

      // The whole 16-bit register is mirrored, and then xorOut is applied.
      if (refOut)
         crc = (ushort)ReflectBits(crc, ReflectWidth.REF_16BIT);

      crc ^= xorOut;
      return crc;
   }

   /// <summary>
   /// 32-bit form: bytes enter at bits 31 to 24 and bit 31 is tested; uint arithmetic drops the
   /// shifted-out bit with no cast.
   /// </summary>
   private static uint ComputeCrc32 (byte[] data, uint poly, uint init, uint xorOut, bool refIn, bool refOut)
   {
      uint crc = init;

      for (int index = 0; index < data.Length; index++)
      {
         byte value = data[index];

         if (refIn)
            crc ^= ReflectBits(value, ReflectWidth.REF_8BIT) << 24;
         else
            crc ^= (uint)value << 24;

         for (int bit = 0; bit < 8; bit++)
         {
            if ((crc & 2147483648u) != 0u)
               crc = (crc << 1) ^ poly;
            else
               crc <<= 1;
         }
      }

      if (refOut)
         crc = ReflectBits(crc, ReflectWidth.REF_32BIT);

      crc ^= xorOut;
      return crc;
   }

   /// <summary>
   /// Dispatches on check.SelectItem. The boxed result's type follows the routine: byte for SUM8,
   /// XOR and CRC widths 4 to 8, ushort for SUM16 and CRC-16, uint for CRC-32, so callers must
   /// unbox to the matching type. A null check, a null CrcParam, or a width not handled below
   /// yields a boxed byte 0.
   /// </summary>
   public static object ComputeChecksum (byte[] data, publicType.ContentCheckL3 check)
   {
      if (check == null)
         return (byte)0;

      publicType.CheckTypeDef type = check.SelectItem;

      if (type == publicType.CheckTypeDef.SUM8)
         return ComputeSum8(data, check.CycleCarry, check.OnesComp, check.TwosComp);

      if (type == publicType.CheckTypeDef.XOR)
         return ComputeXorChecksum(data);

      if (type == publicType.CheckTypeDef.SUM16)
      {
         return ComputeSum16(data, check.Comb16, check.CycleCarry, check.OnesComp, check.TwosComp);
      }

      // Any SelectItem other than SUM8, XOR and SUM16 is treated as a CRC described by CrcParam.
      if (check.CrcParam == null)
         return (byte)0;

      // The casts below narrow Poly, Init and XorOut to the routine's parameter type, dropping
      // higher bits; for example, a Poly of 0x1021 passed at width 8 becomes 0x21.
      byte width = check.CrcParam.Width;
      switch (width)
      {
         case 4:
            return ComputeCrc4(data, (byte)check.CrcParam.Poly, (byte)check.CrcParam.Init, (byte)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);

         case 5:
            return ComputeCrc5(data, (byte)check.CrcParam.Poly, (byte)check.CrcParam.Init, (byte)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);

         case 6:
            return ComputeCrc6(data, (byte)check.CrcParam.Poly, (byte)check.CrcParam.Init, (byte)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);

         case 7:
            return ComputeCrc7(data, (byte)check.CrcParam.Poly, (byte)check.CrcParam.Init, (byte)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);

         case 8:
            return ComputeCrc8(data, (byte)check.CrcParam.Poly, (byte)check.CrcParam.Init, (byte)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);
      }

      if (width == 16)
      {
         return ComputeCrc16(data, (ushort)check.CrcParam.Poly, (ushort)check.CrcParam.Init, (ushort)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);
      }

      if (width == 32)
      {
         return ComputeCrc32(data, (uint)check.CrcParam.Poly, (uint)check.CrcParam.Init, (uint)check.CrcParam.XorOut, check.CrcParam.RefIn, check.CrcParam.RefOut);
      }

      return (byte)0;
   }
}
