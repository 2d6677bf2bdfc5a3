# Stand-in for Windows' provisioning cmdlets: the folder that PROVISIONING_STORE names plays
# the system's provisioning folder.

function Add-ProvisioningPackage {
    param([string]$Path)
    if (-not (Test-Path -LiteralPath $Path -PathType Leaf)) {
        Write-Error "Package not found: $Path"
        return
    }
    New-Item -ItemType Directory -Force -Path $env:PROVISIONING_STORE | Out-Null
    Copy-Item -LiteralPath $Path -Destination $env:PROVISIONING_STORE
    "Installed provisioning package $(Split-Path -Leaf $Path)"
}

function Remove-ProvisioningPackage {
    param([string]$Path)
    $name = ($Path -split '[\\/]')[-1]
    $installed = Join-Path $env:PROVISIONING_STORE $name
    if (-not (Test-Path -LiteralPath $installed -PathType Leaf)) {
        Write-Error "Package not installed: $name"
        return
    }
    Remove-Item -LiteralPath $installed
    "Removed provisioning package $name"
}
