/*
 * Static page history shared by the view and window controllers: the stored pages and the index
 * currently shown.
 */
using System.Collections.Generic;

namespace NorroVik
{
    //####################### History ##################################
    public static class VariablesController
    {
        public static int historyCounter = -1; //-1 - first page, x - last
        public static List<string> historyList = new List<string>();
    }
}
