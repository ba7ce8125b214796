/*
 * Removes GAC entries through DSCleaner, returning 0 on success or -1 after printing the exception
 * to the console.
 */
using System;

namespace DSAux
{
    class CleanGACs
    {
        public static int Run(string[] args)
        {
            try
            {
                DSCleaner.RemoveGacs();
                return 0;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                return -1;
            }
        }
    }
}
