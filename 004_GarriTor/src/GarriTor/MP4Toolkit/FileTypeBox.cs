/*
 * Reads and writes the ftyp box: a 4-character major brand, a 32-bit minor version and a list of
 * 4-character compatible brands filling the rest of the box. New instances default to brand iso2,
 * minor version 1 and no compatible brands. The reading constructor fills all the fields itself.
 * Parse returns true without calling base.Parse.
 */
using System;
using System.Collections.Generic;

namespace GarriTor.MP4Toolkit
{
    public class FileTypeBox : Box
    {
        public string Major_Brand = "iso2";
        public uint Minor_Version = 1;
        public List<String> Compatible_Brands = new List<string>();
        public FileTypeBox() :
            base(BoxType.ftyp)
        {
        }
        public FileTypeBox(Box box) :
            base(box)
        {
            Major_Brand = "iso2";
            Minor_Version = 1;
            Compatible_Brands = new List<String>();
            Major_Brand = reader.ReadString(4);
            Minor_Version = reader.ReadUint();
            // Brands fill whatever follows the 8 bytes of brand and version. A 24-byte payload
            // gives (24 - 8) / 4 = 4 brands, and an 8-byte payload gives none.
            int numbrands = (int)((this.SizeWithoutHeader - 8) / 4);
            if (numbrands > 0)
            {
                for (int i = 0; i < numbrands; i++)
                {
                    Compatible_Brands.Add(reader.ReadString(4));
                }
            }
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteString(Major_Brand, 4);
            writer.WriteUint(Minor_Version);
            foreach (var brand in Compatible_Brands)
            {
                writer.WriteString(brand, 4);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
        public override bool Parse()
        {
            return true;
        }
    }
}
