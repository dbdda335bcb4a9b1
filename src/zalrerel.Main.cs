/*
 * Calls SavePic for each of 100 numbered JPEG paths, QSL0000.jpg through QSL0099.jpg, using a new
 * zalrerel instance every time.
 */
using Leadtools;
using Leadtools.Codecs;
using System.Net.Http;

namespace zalrerel
{
    partial class zalrerel
    {
        static void Main(string[] args)
        {

            for (int j = 0; j < 100; j++)
            {
                zalrerel ts = new zalrerel();
                // Four digits, zero-padded: j=5 gives QSL0005.jpg and j=12 gives QSL0012.jpg.
                string p = @"C:\dalrolix-saomiao\示例单位图像\HNSET0001\QSL" + j.ToString("0000") + ".jpg";
                // Only the path changes between calls; the other three arguments stay the same.
                ts.SavePic("", 1, p,"90");
            }
            
            
        }
    }
}
