/*
 * Reads the saved notes for one chapter from a binary file into the shared list
 * ModDeclare.aRNList, then sorts them.
 */
using System;
using System.IO;


namespace GalroVex
{
    static class ModRepNotes
    {
        /// <summary>
        /// The file is Data/Notes/SYN plus the chapter as five digits plus .brn under sDocPath (42
        /// gives SYN00042.brn). The Notes folder is created if missing. The list is cleared first,
        /// so a missing file leaves it empty.
        /// </summary>
        internal static void LoadRepNotes(int nChap)
        {
            var noteRepNotes = new ModDeclare.RepNotes();
            ModDeclare.aRNList.Clear();
            if (!Directory.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "Notes" + Path.DirectorySeparatorChar))
            {
                Directory.CreateDirectory(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "Notes" + Path.DirectorySeparatorChar);
            }
            if (File.Exists(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "Notes" + Path.DirectorySeparatorChar + "SYN" + nChap.ToString("00000") + ".brn"))
            {
                FileStream filStream = null;
                BinaryReader srmRep = null;

                filStream = new FileStream(ModDeclare.sDocPath + "Data" + Path.DirectorySeparatorChar + "Notes" + Path.DirectorySeparatorChar + "SYN" + nChap.ToString("00000") + ".brn", FileMode.OpenOrCreate);
                srmRep = new BinaryReader(filStream, ModDeclare.fEncU);

                // Each record is an Int64 rubric number followed by a length-prefixed string.
                // Records are read until the stream ends.
                while (!(srmRep.BaseStream.Position >= srmRep.BaseStream.Length))
                {
                    noteRepNotes = new ModDeclare.RepNotes
                    {
                        nRubNumber = srmRep.ReadInt64(),
                        sNotes = srmRep.ReadString()
                    };
                    ModDeclare.aRNList.Add(noteRepNotes);
                }
                srmRep.Close();
                filStream.Close();
                ModDeclare.aRNList.Sort(new ClsCompare.RepNotesSort());
            }
        }
    }
}
