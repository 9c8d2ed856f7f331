/*
 * Provides a standalone IFileBucket whose kind, owner id and optional uid are fixed at
 * construction and returned unchanged. This differs from EventConfigEditModel, whose bucket values
 * come from its own properties.
 */
using System;

namespace PeldaNia.Domain.Models.FileStorage
{
    public class FileBucketImpl : IFileBucket
    {
        private Guid? _uid;
        private FileBucketKind _bucketKind;
        private int _ownerId;

        public FileBucketImpl(FileBucketKind kind, int ownerId, Guid? uid)
        {
            _bucketKind = kind;
            _ownerId = ownerId;
            _uid = uid;
        }

        public FileBucketKind GetBucketKind()
        {
            return _bucketKind;
        }

        public int GetOwnerId()
        {
            return _ownerId;
        }

        public Guid? GetUid()
        {
            return _uid;
        }
    }
}
