/*
 * Describes one entry in an image picker: a file path, its position and an Id.
 */
using System;

namespace Lib.Entity
{
    public class ImagePick
    {
        public ImagePick(bool addPhoto = false)
        {
            // The constructor sets only Id, to -2 when addPhoto is true and to -1 otherwise;
            // FilePath stays null and Index stays 0.
            if (addPhoto)
            {
                this.Id = -2;
            }
            else
            {
                this.Id = -1;
            }

        }

        public string FilePath { get; set; }

        public int Index { get; set; }

        public int Id { get; set; }
    }
}
