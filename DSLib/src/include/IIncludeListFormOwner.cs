/*
 * Lets the include list form check a path through its owner, which returns a DSLibResult.
 */
using System;

namespace DSLib.com.lanmeno.dslib.form.include {
    public interface IIncludeListFormOwner {
        DSLibResult checkPathExist(String path);
    }
}
